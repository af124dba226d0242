/*
 * Subclass of OrderIsland1CharaManager with no members of its own; all behavior is inherited.
 */
using UnityEngine;

public class OrderShopMukkuManager : OrderIsland1CharaManager {
}
