/*
 * A store entry that shows its price and, on purchase in STORE_STATE, checks money and inventory
 * room before charging the player.
 */
using UnityEngine;

public class StoreItem : MonoBehaviour {

    public int cost = 20;
    public tk2dTextMesh costText;
    public GameObject itemToSpawn; 
    protected StoreWindow _parentWindow;

    /// <summary>
    /// Read from the InventoryItem on the prefab, so itemToSpawn needs that component.
    /// </summary>
    public virtual string itemID
    {
        get
        {
            return itemToSpawn.GetComponent<InventoryItem>().itemID;
        }
    }

    void Start()
    {
        // The nearest StoreWindow up the hierarchy gets the failure feedback.
        _parentWindow = GetComponentInParent<StoreWindow>();
        costText.text = string.Format("${0}", cost);
        costText.Commit();
    }

    public virtual void buyItemPressed()
    {
        if (GridManager.instance.currentState != GridManager.GameState.STORE_STATE)
        {
            return;
        }

        // A cost equal to current money is allowed: 20 with 20 money goes through and leaves 0.
        if (GridManager.instance.money < cost)
        {
            GridManager.instance.playNothingSound();
            _parentWindow.playNotEnoughMoney();
            return;
        }

        // spawn a copy real quick to deposit into the inventory
        GameObject copyObj = Instantiate(itemToSpawn) as GameObject;
        InventoryItem item = copyObj.GetComponent<InventoryItem>();

        // Permanent items pass even when canAddItem says no.
        if (!DungeonGridManager.dungInstance.inventoryWindow.canAddItem(item) && !item.isPermanent)
        {
            _parentWindow.playNoRoom();
            GridManager.instance.playNothingSound();
            return;
        }

        GridManager.instance.money -= cost;
        GridManager.instance.playClickSound();
    }
}
