/*
 * Fills a rod's stat panel with three values: attack, "Deffence" and speed. Each value is shown as
 * text and as a bar, and both are found under fixed child paths of this object. Init caches each
 * component the first time its child is found and writes the rod param values on every call. Any
 * child that cannot be found is skipped.
 */
using UnityEngine;

//! ロッドのステータスを表示するUI
public class RodStatus : MonoBehaviour
{
       private TextMesh        m_AttackParamText;
       private TextMesh        m_DeffenceParamText;
       private TextMesh        m_SpeedParamText;

       private exSpriteBorder  m_AttackBorder;
       private exSpriteBorder  m_DeffenceBorder;
       private exSpriteBorder  m_SpeedBorder;

       private float           m_Width;

       public void Init( FishingRodParam.Param param )
       {
              Transform _transform = null;

              // The lookup runs only while the field is null. Later Init calls reuse cached
              // components, but a child not found is searched for again on each call.
              if ( m_AttackParamText == null )
              {
                     _transform = transform.FindChild( "Attack/ParamText" );
                     if ( _transform != null )
                     {
                            m_AttackParamText = _transform.GetComponent< TextMesh >();
                     }
              }

              if ( m_DeffenceParamText == null )
              {
                     _transform = transform.FindChild( "Deffence/ParamText" );
                     if ( _transform != null )
                     {
                            m_DeffenceParamText = _transform.GetComponent< TextMesh >();
                     }
              }

              if ( m_SpeedParamText == null )
              {
                     _transform = transform.FindChild( "Speed/ParamText" );
                     if ( _transform != null )
                     {
                            m_SpeedParamText = _transform.GetComponent< TextMesh >();
                     }
              }

              if ( m_AttackBorder == null )
              {
                     _transform = transform.FindChild( "Attack/Front/Bar/MeterInner" );
                     if ( _transform != null )
                     {
                            m_AttackBorder = _transform.GetComponent< exSpriteBorder >();
                     }
              }

              if ( m_DeffenceBorder == null )
              {
                     _transform = transform.FindChild( "Deffence/Front/Bar/MeterInner" );
                     if ( _transform != null )
                     {
                            m_DeffenceBorder = _transform.GetComponent< exSpriteBorder >();
                     }
              }

              if ( m_SpeedBorder == null )
              {
                     _transform = transform.FindChild( "Speed/Front/Bar/MeterInner" );
                     if ( _transform != null )
                     {
                            m_SpeedBorder = _transform.GetComponent< exSpriteBorder >();
                     }
                     // The speed bar's width is recorded only in the call that first finds it.
                     if ( m_SpeedBorder != null )
                     {
                            m_Width = m_SpeedBorder.width;
                     }
              }

              if ( m_AttackParamText != null )
              {
                     m_AttackParamText.text = param.TextAttack.ToString();
              }

              if ( m_DeffenceParamText != null )
              {
                     m_DeffenceParamText.text = param.TextDeffence.ToString();
              }

              if ( m_SpeedParamText != null )
              {
                     m_SpeedParamText.text = param.TextSpeed.ToString();
              }

              if ( m_AttackBorder != null )
              {
                     // The bar's X scale is the value divided by 100.0f. For example, 100 fills
                     // the bar at 1.0, 50 gives 0.5, and values above 100 stretch it past full
                     // length.
                     m_AttackBorder.scale = new Vector2( param.TextAttack / 100.0f , 1.0f ); 
              }

              if ( m_DeffenceBorder != null )
              {
                     m_DeffenceBorder.scale = new Vector2( param.TextDeffence / 100.0f , 1.0f ); 
              }

              if ( m_SpeedBorder != null )
              {
                     m_SpeedBorder.scale = new Vector2( param.TextSpeed / 100.0f , 1.0f ); 
              }

       }

}
