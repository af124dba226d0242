using UnityEngine;

/// <summary>
/// Base of the master-data tables (OrderList, LevelController, CatParam ...). Each table is an asset
/// whose serialized fields hold its rows; Resources.Load&lt;T&gt;("X.param") gives the filled object.
/// </summary>
public abstract class DataClassBase : ScriptableObject
{
}
