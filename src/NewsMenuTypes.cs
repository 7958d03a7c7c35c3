/// <summary>
/// Actions for a news menu: creating an item or listing all items.
/// </summary>
public enum NewsMenuTypes
{ 
    Create,
    ListAll
}
