/*
 * Shop order types (the shop tabs' rows in TableMgr) whose rows are sold for real money and carry
 * a store SKU: the diamond tab and the package tab.
 */
public class ShopOrdertype
{
    public const int BUBBLE = 2;
    public const int SUB = 8;
}
