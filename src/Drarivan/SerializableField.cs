/*
 * Declares marker attributes that tag fields as required to be non-empty or as optional, with
 * flags on OptionalAttribute describing how each optional field is treated. The attributes only
 * hold settings, and TemporaryOptionalAttribute is an OptionalAttribute with temporary preset to
 * true.
 */
using System;
using System.Collections.Generic;

namespace Drarivan
{
    /// <summary>
    /// AutoValidatable
    /// タグで指定した変数が実行時にnullでないことを保証する
    /// </summary>
    public class NotEmptyAttribute : Attribute
    {
        public NotEmptyAttribute() { }

        public void Validate(object obj)
        {
            if (obj.GetType().IsArray)
            {
            }
            else if (obj is System.Collections.IList)
            {
            }
            else if (obj is string)
            {
            }
            else if (obj.GetType() == typeof(int))
            {
            }
        }
    }

    /// <summary>
    /// AutoValidatable
    /// タグで指定した変数がデシリアライズ前にはnullだが、デシリアライズが終わった後は
    /// nullでないことを保証する
    /// </summary>
    public class OptionalAttribute : Attribute
    {
        public bool temporary = false;//一時的なオプションフィールドか
        public bool notNull = false;//Validate時nullじゃないことを保証する
        public bool generateDefault = false;//デフォルト値の自動生成を行う

        /// <summary>
        /// Optional
        /// </summary>
        public OptionalAttribute() { }
    }

    /// <summary>
    /// AutoValidatable
    /// 省略可能
    /// </summary>
    public class TemporaryOptionalAttribute : OptionalAttribute
    {
        ///<summary>
        ///TemporaryOptional
        ///</summary>
        public TemporaryOptionalAttribute()
        {
            // Because this is set in the constructor, [TemporaryOptional] needs no named argument.
            // The other flags keep their false defaults and can still be set by name.
            temporary = true;
        }
    }
}
