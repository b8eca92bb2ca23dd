/*
 * Extension method that returns a new list without duplicates, keeping the first occurrence of
 * each item in its original order. The source list is not modified.
 */
namespace THERB.Utils
{
    public static class ListProcessor
    {
        public static List<T> RemoveDuplicates<T>(this List<T> list) where T : ICloneable
        {
            var result = new List<T>();

            foreach (var item in list)
            {
                bool isDuplicate = false;
                foreach (var newItem in result)
                {
                    // Uses the item's own Equals, so for types that override it, equality follows
                    // that override. Each item is compared with every kept item, which takes
                    // quadratic time.
                    if (item.Equals(newItem))
                    {
                        isDuplicate = true;
                        break;
                    }
                }
                if (isDuplicate)
                {
                    continue;
                }
                else
                {
                    result.Add(item);
                }
            }

            return result;
        }
    }
}
