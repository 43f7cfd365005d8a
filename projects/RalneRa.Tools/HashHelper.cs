namespace RalneRa.Tools
{
    public static class HashHelper
    {
        public static int GetCompositeHashCode(params object[] items)
        {
            unchecked
            {
                int hash = 17;
                foreach (var item in items)
                    hash = hash * 31 + (item?.GetHashCode() ?? 0);
                return hash;
            }
        }
    }
}
