/*
 * Draws a two-point LineRenderer between two transforms, each shifted by its own offset, and
 * refreshes it every frame through Sync. The begin and end getters cache the last computed world
 * points. GetLength and GetLength2D therefore return the last known, or zero, value when a
 * transform is missing.
 */
using UnityEngine;

//! チュートリアル用の釣り糸
public class TutorialFishingLine : MonoBehaviour
{
       public void SetActive( bool active )
       {
              this._GetLineRenderer().enabled = active;
       }

       public float GetLength()
       {
              return ( this._GetBeginPoint() - this._GetEndPoint() ).magnitude;
       }

       public float GetLength2D()
       {
              // The cast drops z, so depth is ignored. For example, begin (0,0,5) and end (3,4,0)
              // give a 3D length of about 7.07 but a 2D length of 5.
              Vector2 a = (Vector2)this._GetBeginPoint();
              Vector2 b = (Vector2)this._GetEndPoint();
              return ( b - a ).magnitude;
       }

       private LineRenderer _GetLineRenderer()
       {
              if ( this.lineRenderer == null )
              {
                     this.lineRenderer = base.GetComponent< LineRenderer >();
              }

              return this.lineRenderer;
       }

       private Vector3 _GetBeginPoint()
       {
              if ( this.beginTransform != null )
              {
                     // Caches the point so the length methods keep a value if the transform is
                     // later missing.
                     this.beginPoint = this.beginTransform.position + this.beginOffset;
              }

              return this.beginPoint;
       }

       private Vector3 _GetEndPoint()
       {
              if ( this.endTransform != null )
              {
                     this.endPoint = this.endTransform.position + this.endOffset;
              }

              return this.endPoint;
       }

       void Update()
       {
              this.Sync();
       }

       #region Members
       [SerializeField]
       private Transform beginTransform;
       [SerializeField]
       private Transform endTransform;
       LineRenderer lineRenderer;
       [SerializeField]
       private Vector3 beginOffset = Vector3.zero;
       [SerializeField]
       private Vector3 endOffset = Vector3.zero;
       private Vector3 beginPoint = Vector3.zero;
       private Vector3 endPoint = Vector3.zero;
       #endregion
       #region UnityMessage
       void Sync()
       {
              // The line is only redrawn when both ends have a transform.
              if ( this.beginTransform == null
              ||   this.endTransform   == null )
              {
                     return;
              }

              LineRenderer line = this._GetLineRenderer();
              // A line turned off through SetActive is not updated.
              if ( !line.enabled )
              {
                     return;
              }

              // Points are set relative to this object's position only. Its rotation and scale are
              // not applied.
              Vector3 basePos = base.transform.position;

              Vector3 beginPos = this._GetBeginPoint() - basePos;
              Vector3 endPos   = this._GetEndPoint()   - basePos;

              line.SetVertexCount( 2 );
              line.SetPosition( 0 , beginPos );
              line.SetPosition( 1 , endPos );

              // The width is fixed at 10 at both ends on every update.
              line.SetWidth( 10 , 10 );
       }
       #endregion
}
