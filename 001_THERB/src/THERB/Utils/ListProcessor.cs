namespace THERB.Utils
{
    public static class ListProcessor
    {
        public static List<T> RemoveDuplicates<T>(this List<T> list) where T : ICloneable
        {
            var result = new List<T>();

            foreach (var item in list)
            {
                bool addFlag = false;
                foreach (var newItem in result)
                {
                    if (item.Equals(newItem))
                    {
                        addFlag = true;
                        break;
                    }
                }
                if (addFlag)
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
