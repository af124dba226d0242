/*
 * Builds a skinned grid mesh from one atlas element and drives it with a chain of bones, so
 * rotating the bones bends the shadow. Setup reads the scale from the parent's Fish and forces
 * SetMesh. SetMesh lays out vertices, UVs, bone weights and triangles, replaces every child with a
 * fresh bone chain and assigns the bind poses. UpdateBone applies the z rotations that FishShadow
 * writes into boneRotate.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class FishShadowAnimeSprite : MonoBehaviour{


	//Spriteクリップ
	[SerializeField]
	private exAtlas atlas;
	//SpriteクリップのＩｄ
	[SerializeField]
	private string textureName;
	//Spriteの切り分け数（頂点を何個用いるか的な意味にもなる）
	[SerializeField]
	private int widthPartition;
	//Spriteの切り分け数（頂点を何個用いるか的な意味にもなる）
	[SerializeField]
	private int heightPartition;

	//魚のパーツ数認識用
	[SerializeField]
	private int boneCount = 5;


	//現在のボーンの位置
	private Transform[] bones;
	//ボーンの回転値
	[SerializeField]
	public float[] boneRotate;
	
	[SerializeField]
	public System.Collections.Generic.List<ScaleList> scales;

	//魚の色用変数
	private Color localColor = Color.white;

	//スケール用のvector２
	private Vector2 scale = new Vector2(1f, 1f);

	[System.Serializable]
	public class ScaleList{
		[SerializeField]
		public Vector3[] scale;
	}

	//底値
	private float beforeBend = float.MinValue;
	
	//魚の色を変える処理
	public Color color{
		get{
			return this.localColor;
		}
		set{
			this._SetColor(value);
		}
	}

	//魚の色を変える処理
	private void _SetColor(Color color){
		// Vertex colors are rewritten only when the color changes, editing the shared mesh in
		// place.
		if(this.localColor != color){
			var skin = base.gameObject.GetComponent<SkinnedMeshRenderer>();
			var mesh = skin.sharedMesh;
			Color32[] colors = mesh.colors32;
			for(int idx=0;idx< colors.Length;++idx){
				colors[idx] = color;
			}
			mesh.colors32 = colors;
			skin.sharedMesh = mesh;
			this.localColor = color;
		}
	}

	public void Setup(){
		SetScale ();
		SetMesh (true);
	}

	public Transform GetTopPointTransform(){
		return bones [bones.Length-1];

	}
	
	public void UpdateBone(){
		if(bones == null)return;
		for(int i=0;i<bones.Length;i++){
			// Applies only as many rotations as both arrays hold.
			if(i < boneRotate.Length){
				bones[i].localRotation = Quaternion.Euler(0f,0f,boneRotate[i]);

			}
		}
	}
	
	private float YAxisFunc(float value){
		return value;
	}
	
	public Transform HeadTransform{
		get{
			return bones[0];
		}
	}

	public Transform FishingLinePoint{
		get{
			return bones[1];
		}
	}

	//影の形をセットする
	public void SetMesh(bool force = false){
		// Returns without building when there is no atlas, when a mesh exists and force is false,
		// or when textureName is not in the atlas.
		SkinnedMeshRenderer skin = base.gameObject.GetComponent<SkinnedMeshRenderer>();
		//セット用のPlaneがない場合は作る（初期値取りに行く）
		if(skin == null){
			skin = base.gameObject.AddComponent<SkinnedMeshRenderer>();
		}
		//Atlasが無い時（出力中は出ない）force=trueで上書き
		if(atlas == null || (skin.sharedMesh != null && !force))return;
		
		//文字列で探してIndexを返す。タイプ検索のエラーチェック目的
		int index = atlas.GetIndexByName(textureName);
		//見つからなければリターン
		if(index < 0)return;
		
		var rect = atlas.elements[index].coords;

		//新規メッシュを作る
		var mesh = new Mesh();
		// Vertices form a (widthPartition+1) by (heightPartition+1) grid stored row by row; 4 by 2
		// partitions give 5*3 = 15 vertices.
		var vertexCount = (this.widthPartition+1)*(this.heightPartition+1);
		var vertices= new Vector3[vertexCount];
		var normal= new Vector3[vertexCount];
		var uv = new Vector2[vertexCount];
		//頂点の色
		Color32[] colors = new Color32[vertexCount];
		var boneWeights = new BoneWeight[vertices.Length];
		//スケールを利用した魚の一匹分のサイズ
		var size = new Vector3(rect.width * this.scale.x ,rect.height * this.scale.y,1f);
		//底の座標
		var offset = new Vector3(0f,size.y * 0.5f,0f);
		
		var hIdx = 0;
		var vertexIndex = 0;
		//横ループ～一行取る
		for(;hIdx <= this.heightPartition; hIdx++){
			// h runs from 0 at the top row to 1 at the bottom. Adding the half-height offset makes
			// vertex y run from +size.y/2 down to -size.y/2, and x spans -size.x/2 to +size.x/2.
			var h = this.YAxisFunc(hIdx / (float)heightPartition);
			//行ごと列グを取るループ
			for(var widthIdx = 0; widthIdx <= this.widthPartition; widthIdx++){
				var w = widthIdx / (float) this.widthPartition - 0.5f;
				vertices[vertexIndex] = Vector3.Scale(new Vector3(w, -h, 0f), size) + offset;
				normal[vertexIndex] = Vector3.back;
				colors[vertexIndex] = Color.white;
				// U follows x across the atlas rect, and V runs from yMax to yMin as h grows, so
				// the top row samples the rect's top edge.
				uv[vertexIndex] = new Vector2(Mathf.Lerp(rect.xMin, rect.xMax, w + 0.5f), Mathf.Lerp(rect.yMax, rect.yMin, h));
				var boneWeight = new BoneWeight();
				// Each row is weighted between its two nearest bones. With 5 bones and h = 0.3,
				// bonePos is 1.2, giving bone 1 weight 0.8 and bone 2 weight 0.2.
				var bonePos = h * (float)(this.boneCount - 1);
				var lowerBone = Mathf.FloorToInt(bonePos);
				var upperBone = Mathf.CeilToInt(bonePos);
				boneWeight.boneIndex0 = lowerBone;
				boneWeight.boneIndex1 = upperBone;
				if(lowerBone != upperBone){
					boneWeight.weight0 = upperBone - bonePos;
					boneWeight.weight1 = bonePos - lowerBone;
				} else {
					boneWeight.weight0 = 1f;
					boneWeight.weight1 = 0f;
				}
				boneWeights[vertexIndex] = boneWeight;
				vertexIndex += 1;
			}
		}
		var triangleIdx = 0;
		var triangles = new int[this.widthPartition * this.heightPartition * 2 * 3];
		for(var idx = 0; idx < this.heightPartition; idx++){
			for(var idx0 = 0; idx0 < this.widthPartition; idx0++){
				// Each cell becomes two triangles sharing the diagonal w0–w3. With widthPartition
				// 2, the first cell uses vertices 0, 1, 4 and 0, 4, 3.
				var w0 = idx0 + (idx * (this.widthPartition + 1));
				var w1 = w0 + 1;
				var w2 = w0 + this.widthPartition + 1;
				var w3 = w2 + 1;
				triangles[triangleIdx++] = w0;
				triangles[triangleIdx++] = w1;
				triangles[triangleIdx++] = w3;
				triangles[triangleIdx++] = w0;
				triangles[triangleIdx++] = w3;
				triangles[triangleIdx++] = w2;
			}
		}
		//作った座標とそのほか？情報をメッシュに納める
		mesh.vertices = vertices;
		mesh.normals = normal;
		//魚の色を設定
		mesh.colors32 = colors;
		//ｕｖ情報：貼り付け場所最小値～最大値値把握
		mesh.uv = uv;
		mesh.boneWeights = boneWeights;
		mesh.triangles = triangles;
		mesh.Optimize();
		mesh.RecalculateBounds();
		skin.sharedMesh = mesh;
		skin.sharedMaterial = atlas.material;
		// All existing children, including bones from an earlier build, are destroyed immediately
		// before the new chain is created.
		var destrying = new List<GameObject>();
		foreach(Transform child in transform)
		{
			destrying.Add(child.gameObject);
		}
		while(destrying.Count>0){
			GameObject.DestroyImmediate(destrying[0]);
			destrying.RemoveAt(0);
		}
		
		var bindPoseCollection = new Matrix4x4[boneCount];
		bones = new Transform[boneCount];

		//指定した親子構造を作っていく
		var _bonePreset = transform;
		var rotation = Quaternion.identity;
		{
			// Each bone is parented to the previous one, so its local y is the step from the
			// previous bone's depth. Bone idx sits at -size.y*idx/boneCount overall, and bone 0 is
			// raised by the offset to the top edge.
			var secondY = 0f;
			for(var idx = 0; idx < boneCount; idx++){
				//ボーン作成
				var bone = new GameObject();
				//名前はボーン
				bone.name = "bone";
				bone.transform.parent = _bonePreset;
				bone.transform.localRotation = rotation;
				//ボーンの初期配置をきめる
				//オブジェクト単体の高さの分さを上下から補ってスタート地点までもってくる．
				var yAxis = -Mathf.Lerp(0f, size.y, this.YAxisFunc(idx / (float)this.boneCount));
				//魚のスタートからの先端位置座標をセッット
				var localPosition = new Vector3(0f,yAxis - secondY,0f);
				if(idx == 0){
					//原点起点が固定される
					localPosition += offset;
				}
				secondY = yAxis;
				bone.transform.localPosition = localPosition;
				_bonePreset = bone.transform;
				bones[idx] = bone.transform;
				// The bind pose maps the renderer's space into the bone's space at creation time,
				// so the mesh is undeformed until rotations change.
				bindPoseCollection[idx] = 
					bone.transform.worldToLocalMatrix *
						base.transform.localToWorldMatrix;
			}
			mesh.bindposes = bindPoseCollection;
			//スキンメッシュレンダラーにボーンやら，最後の親やらメッシュを格納
			skin.bones = bones;
			skin.rootBone = base.transform;
			// The same mesh is also given to the object's MeshFilter.
			base.GetComponent<MeshFilter>().sharedMesh = mesh;
		}
	}
	
	//スケール値をセットしなおす
	public void SetScale(){
		// Reads the scale from the parent's Fish. Without one, the previous scale stays; Setup
		// calls this before building because the mesh size uses it.
		Fish fish = base.transform.parent.GetComponent<Fish>();
		if(fish != null){
			scale = new Vector2((float)fish.m_FishInfo.X_Scale,(float)fish.m_FishInfo.Y_Scale);
		}
	}

	public void SetCenterToHead(){
		// Moves the head bone to its parent's origin, dropping the top-edge offset set during the
		// build.
		bones [0].transform.localPosition = Vector3.zero;
	}
}
