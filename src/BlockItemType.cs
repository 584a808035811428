public enum BlockItemType
{
    None,
}
