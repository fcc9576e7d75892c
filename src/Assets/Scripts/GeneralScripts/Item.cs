/*
 * Item is a plain data object for one kitchen item. Setting ID resets the grating and cooking
 * progress, then the switch fills in the name, the cookable flag, whether it can go on food and
 * the ID it upgrades to. UpgradeToNextItem builds a fresh Item from that next ID. ItemReadWrite
 * gives Mirror a writer and a reader that send the ID and the three progress floats in a fixed
 * order.
 */
using UnityEngine;

public class Item
{
    /// <summary>
    /// Values are sent over the network as their int position, so reordering members changes what
    /// each number means.
    /// </summary>
    public enum ItemID
    {
        EMPTY,
        RAW_BEEF,
        BEEF,
        KITCHEN_KNIFE,
        LETTUCE,
        TACO,
        BLOCK_CHEESE,
        SHREDDED_CHEESE,
        GREASE_BOTTLE,
        INSTANT_RISE_DOUGH,
        CARROT,
    }

    private ItemID id;
    /// <summary>
    /// The result of UpgradeToNextItem; only RAW_BEEF and BLOCK_CHEESE lead anywhere other than
    /// EMPTY.
    /// </summary>
    private ItemID nextID;
    public string Name = "item-empty";
    /// <summary>
    /// Both constructors set ID, whose setter replaces this 10 with baseTimeToCook, so new Item(id)
    /// ends with TimeToCook 31.
    /// </summary>
    public float TimeToCook = 10f;
    private float baseTimeToCook = 31f;
    public float AmountGrated = 300f;
    public float NumTimesGrated;

    /// <summary>
    /// Assigned in the switch for every ID except EMPTY, which leaves it unchanged (false on a new
    /// Item).
    /// </summary>
    public bool CanPutOnFood;
    public bool IsCookable { get; private set; }

    public Item(ItemID id)
    {
        ID = id;
    }

    public Item(ItemID id, float timeToCook)
    {
        ID = id;
        TimeToCook = timeToCook;
    }
    public ItemID ID
    {
        get
        {
            return id;
        }

        // Progress is reset before the switch, so any ID change restarts grating at 300 and
        // cooking at 31.
        set
        {
            AmountGrated = 300;
            NumTimesGrated = 0;
            TimeToCook =  baseTimeToCook;
            id = value;
            switch (value)
            {
                case ItemID.EMPTY:
                    Name = "item-empty";
                    IsCookable = false;

                    nextID = ItemID.EMPTY;
                    break;
                case ItemID.RAW_BEEF:
                    Name = "raw-beef";
                    IsCookable = true;


                    nextID = ItemID.BEEF;
                    CanPutOnFood = false;
                    break;
                case ItemID.BEEF:
                    Name = "beef";
                    IsCookable = false;


                    nextID = ItemID.EMPTY;
                    CanPutOnFood = true;
                    break;

                case ItemID.KITCHEN_KNIFE:
                    Name = "kitchen-knife";
                    IsCookable = false;   

                    nextID = ItemID.EMPTY;    
                    CanPutOnFood = false;      
                    break;

                case ItemID.LETTUCE:
                    Name = "lettuce";
                    IsCookable = false;   

                    nextID = ItemID.EMPTY;    
                    CanPutOnFood = true;      
                    break;

                case ItemID.TACO:
                    Name = "taco";
                    IsCookable = false;     
                    
                    nextID = ItemID.EMPTY;      
                    CanPutOnFood = false;    
                    break;
                case ItemID.BLOCK_CHEESE:
                    Name = "block_cheese";
                    IsCookable = false;

                    nextID = ItemID.SHREDDED_CHEESE;
                    CanPutOnFood = false;    
                    break;
                case ItemID.SHREDDED_CHEESE:
                    Name = "shredded_cheese";
                    IsCookable = false;
   
                    nextID = ItemID.EMPTY;
                    CanPutOnFood = true;    
                    break;
                case ItemID.GREASE_BOTTLE:
                    Name = "grease-bottle";
                    IsCookable = false;
   
                    nextID = ItemID.EMPTY;
                    CanPutOnFood = false;    
                    break;
                case ItemID.INSTANT_RISE_DOUGH:
                    Name = "instant-rise-dough";
                    IsCookable = false;
   
                    nextID = ItemID.EMPTY;                
                    CanPutOnFood = false;    
                    break;
                case ItemID.CARROT:
                    Name = "carrot";
                    IsCookable = false;
   
                    nextID = ItemID.EMPTY;
                    CanPutOnFood = false;    
                    break;
                // An int with no matching member still sets id and resets progress, but leaves
                // Name, IsCookable and nextID as they were.
                default:
                    return;
            }
        }
    }

    /// <summary>
    /// A new Item starts with fresh progress, e.g. RAW_BEEF yields BEEF with TimeToCook 31, and
    /// BLOCK_CHEESE yields SHREDDED_CHEESE.
    /// </summary>
    public Item UpgradeToNextItem()
    {
        return new Item(nextID);
    }
}

/// <summary>
/// A class for reading and writing Items
/// </summary>
public static class ItemReadWrite 
{
    public static void WriteItem(this Mirror.NetworkWriter writer, Item item)
    {
        // The write order here must match the read order in ReadItem exactly.
        writer.WriteInt((int)item.ID);
        writer.WriteFloat(item.TimeToCook);
        writer.WriteFloat(item.AmountGrated);
        writer.WriteFloat(item.NumTimesGrated);
    }

    public static Item ReadItem(this Mirror.NetworkReader reader)
    {
        // The initializer runs after the constructor, so the sent floats overwrite the ID setter's
        // resets; cheese grated down to 120 arrives as 120, not 300. Name is not sent but rebuilt
        // from the ID.
        return new Item((Item.ItemID) reader.ReadInt()) 
        { 
            TimeToCook = reader.ReadFloat(),
            AmountGrated = reader.ReadFloat(),
            NumTimesGrated = reader.ReadFloat()
        };
    }
}
