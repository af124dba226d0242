/*
 * Builds a bendable rod from one atlas sprite. SetMesh, called from Awake and also in edit mode,
 * makes a grid mesh and skins it to a fresh chain of nested bone child objects. A top point object
 * sits at the end of the chain. Vertex weights blend between two neighbouring bones by height.
 * SetBend later spreads one bend angle evenly across the bones as Z rotations, and
 * GetTopPointTransform exposes the tip for attaching things.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RodAnimeSprite : MonoBehaviour
{
       [SerializeField]
       private exAtlas atlas;

       [SerializeField]
       private string textureName;

       [SerializeField]
       private int widthPartition;

       [SerializeField]
       private int heightPartition;

       [SerializeField]
       private Vector3 scale = Vector3.one;

       [SerializeField]
       private int boneCount = 5;

       [SerializeField]
       private Vector3 topOffset;

       [SerializeField]
       private Color color = Color.white;

       private Transform top;

       private Transform[] bones;

       /// <summary>
       /// Starts at -float.MaxValue so that the first SetBend call with any ordinary value is not
       /// skipped as a repeat.
       /// </summary>
       private float beforeBend = -float.MaxValue;

       // Use this for initialization
       private void Awake()
       {
              SetMesh( true ); 
       }

       public Transform GetTopPointTransform()
       {
              return this.top;
       }

       public float GetBend()
       {
              return this.beforeBend;
       }
       //! 曲げ参照値をセットします
       public void SetBend( float bend )
       {
              // With no bones or a single bone, nothing is rotated and the previous bend value is
              // kept.
              if ( bones == null
              ||   bones.Length <= 1 )
              {
                     return;
              }

              if ( bend == this.beforeBend )
              {
                     return;
              }

              int max = this.bones.Length;
              // Quaternion.Euler takes degrees, and each bone is a child of the one before, so
              // rotations add up along the chain. For example, bend 50 with 5 bones gives 10
              // degrees per bone and 50 at the tip.
              float radPer = bend / max;

              for ( int i = 0 ; i < max ; i++ )
              {
                     this.bones[ i ].localRotation = Quaternion.Euler( 0.0f , 0.0f , radPer );
              }

              this.beforeBend = bend;
       }

       /// <summary>
       /// メッシュの初期化.
       /// </summary>
       public void SetMesh( bool force = false )
       {
              var meshRenderer = this.gameObject.GetComponent< SkinnedMeshRenderer >(); 
              if ( meshRenderer == null )
              {
                     meshRenderer = this.gameObject.AddComponent< SkinnedMeshRenderer >();
              }

              // Without an atlas nothing is built. An existing mesh is kept unless force is true,
              // which Awake passes.
              if ( this.atlas == null
              ||   (  meshRenderer.sharedMesh != null
                   && force == false ) )
              {
                     return;
              } 

              // Searches by texture name alone. A hit replaces the serialized atlas, and a miss
              // keeps it.
              SpriteUtility.SpriteInfo spriteInfo = SpriteUtility.SearchAtlas( null , this.textureName ); 
              if ( spriteInfo != null )
              {
                     this.atlas = spriteInfo.atlas;
              }

              int index = this.atlas.GetIndexByName( this.textureName );
              if ( index < 0 )
              {
                     return;
              }

              Rect rect = this.atlas.elements[ index ].coords;

              Mesh mesh = new Mesh();

              // For example, widthPartition 2 and heightPartition 4 give 3 × 5 = 15 vertices and 2
              // × 4 × 2 × 3 = 48 triangle indices.
              int verticesCount = ( this.widthPartition + 1 ) * ( this.heightPartition + 1 );

              var vertices = new Vector3[ verticesCount ];

              var normals = new Vector3[ verticesCount ];

              var uvs = new Vector2[ verticesCount ];

              var colors = new Color32[ verticesCount ];

              var boneWeights = new BoneWeight[ vertices.Length ];

              Vector3 size = Vector3.Scale( new Vector3( rect.width , rect.height , 1.0f ) , this.scale );

              int i2 = 0;
              int t = 0;
              for ( ; i2 <= this.heightPartition ; i2++ )
              {
                     // u runs 0 to 1 from bottom to top row. v runs from -0.5 to 0.5 across
                     // columns, so the mesh is centred horizontally on the pivot and rises from
                     // it.
                     float u = (float)i2 / (float)this.heightPartition;
                     for ( int x = 0 ; x <= this.widthPartition ; x++ )
                     {
                            float v = (float)x / (float)this.widthPartition - 0.5f;

                            vertices[ t ] = Vector3.Scale( new Vector3( v , u , 0.0f ) , size );
                            normals[ t ] = Vector3.back;
                            colors[ t ] = this.color;
                            // Adding 0.5 back to v maps each column onto the sprite rect's 0 to 1
                            // horizontal range.
                            uvs[ t ] = new Vector2( Mathf.Lerp( rect.xMin , rect.xMax , v + 0.5f ) , Mathf.Lerp( rect.yMin , rect.yMax , u ) );

                            var weight = new BoneWeight();
                            // The vertex height is mapped onto the bone chain. For example,
                            // boneCount 5 and u 0.3 give bonePos 1.2, so bone 1 gets weight 0.8
                            // and bone 2 gets 0.2. At u 0.5, bonePos is exactly 2, so bone 2 takes
                            // the full weight.
                            float bonePos = u * ( this.boneCount - 1 );
                            int min = Mathf.FloorToInt( bonePos );
                            int max = Mathf.CeilToInt( bonePos );
                            weight.boneIndex0 = min;
                            weight.boneIndex1 = max;
                            if ( min != max )
                            {
                                   weight.weight0 = max - bonePos;
                                   weight.weight1 = bonePos - min;
                            } else {
                                   weight.weight0 = 1.0f;
                                   weight.weight1 = 0.0f;
                            }

                            boneWeights[ t ] = weight;

                            t++;
                     }
              }

              var triangles = new int[ this.widthPartition * this.heightPartition * 2 * 3 ];
              int j = 0;
              int i = 0;
              for ( ; j < this.heightPartition ; j++ )
              {
                     for ( int u = 0 ; u < this.widthPartition ; u++ )
                     {
                            // The row stride is widthPartition + 1. Each cell is split into two
                            // triangles, p00-p10-p11 and p00-p11-p01.
                            int p00 = u +  j      * ( this.widthPartition + 1 );
                            int p10 = p00 + 1;
                            int p01 = p00 + this.widthPartition + 1;
                            int p11 = p01 + 1;

                            triangles[ i ]     = p00;
                            triangles[ i + 1 ] = p10;
                            triangles[ i + 2 ] = p11;

                            triangles[ i + 3 ] = p00;
                            triangles[ i + 4 ] = p11;
                            triangles[ i + 5 ] = p01;
                            i += 6;
                     }
              }

              mesh.vertices    = vertices;
              mesh.normals     = normals;
              mesh.colors32    = colors;
              mesh.uv          = uvs;
              mesh.boneWeights = boneWeights;
              mesh.triangles   = triangles;
              mesh.Optimize();
              mesh.RecalculateBounds();

              meshRenderer.sharedMesh    = mesh;
              meshRenderer.sharedMaterial = this.atlas.material;

              // Removes every child, including the previous bones and top point, before a new
              // chain is built. DestroyImmediate also works in edit mode.
              foreach ( Transform child in this.transform )
              {
                     DestroyImmediate( child.gameObject );
              }

              var matrixes = new Matrix4x4[ this.boneCount ];
              this.bones = new Transform[ this.boneCount ];
              Transform prevTransform = this.transform;
              for ( int boneIndex = 0 ; boneIndex < this.boneCount ; boneIndex++ )
              {
                     var obj = new GameObject();
                     obj.name = "bone";
                     obj.transform.parent = prevTransform;
                     obj.transform.localRotation      = Quaternion.identity;
                     obj.transform.localScale         = Vector3.one;
                     // Each bone sits size.y / boneCount above its parent. For example, a height
                     // of 100 with 5 bones gives steps of 20, and the last bone ends at 100.
                     obj.transform.localPosition      = new Vector3( 0.0f , size.y / this.boneCount , 0.0f );

                     prevTransform                    = obj.transform;
                     this.bones[ boneIndex ]          = obj.transform;

                     // Each bind pose is the bone's inverse relative to the root, taken while all
                     // bone rotations are still identity, so the unbent mesh matches its rest
                     // shape.
                     matrixes[ boneIndex ] = obj.transform.worldToLocalMatrix * this.transform.localToWorldMatrix;
              }
              
              var chip = new GameObject();
              chip.name = "bone";
              chip.transform.parent        = prevTransform;
              chip.transform.localRotation = Quaternion.identity;
              // The tip object is placed topOffset from the last bone. It is not in the bones
              // array, so no vertex is weighted to it.
              chip.transform.localPosition = topOffset;
              chip.transform.localScale    = Vector3.one;
              this.top = chip.transform;

              mesh.bindposes = matrixes;
              meshRenderer.bones = this.bones;
              meshRenderer.rootBone = this.transform;

              GetComponent< MeshFilter >().sharedMesh = mesh;
       }
}
