/*
 * Wraps an ItemList enum value in a Unity-serializable class that stores the value and its name,
 * with implicit conversions to and from the enum and int; a separate helper caches enum name
 * strings.
 */
using System;
using UnityEngine;

internal static class ItemNameCache
{
    static System.Collections.Generic.Dictionary<ItemList, string> m_cache = new System.Collections.Generic.Dictionary<ItemList, string>();
    public static string ToStringCache(this ItemList _item)
    {
        string _str;
        // Each enum value's name is computed once, and later calls return the stored string.
        if (m_cache.TryGetValue(_item, out _str)) { return _str; }

        _str = _item.ToString();
        m_cache.Add(_item, _str);

        return _str;
    }
}

[Serializable]
public class ItemListProperty {
	[SerializeField]
	private string enumValueString;
	
	[SerializeField]
	private ItemList enumValue;
	
	public ItemListProperty(ItemList value) {
		enumValue = value;
		enumValueString = value.ToString();
	}
	
	public override string ToString() {
		return enumValue.ToString();
	}
	
	public override int GetHashCode() {
		return enumValue.GetHashCode();
	}
	
	public override bool Equals(object obj) {
		ItemListProperty _objProperty = obj as ItemListProperty;
		// Equality and hashing use only enumValue, so the stored name string never affects
		// comparisons.
		return (_objProperty != null && enumValue == _objProperty.enumValue);
	}
	
	public static implicit operator ItemList(ItemListProperty property) {
		// A null property throws here, because the conversion dereferences it.
		return property.enumValue;
	}

	public static implicit operator ItemListProperty(ItemList value) {
		// Each conversion allocates a new wrapper.
		return new ItemListProperty(value);
	}

	public static implicit operator int(ItemListProperty property) {
		return (int)property.enumValue;
	}
}
