using System;
using System.Collections;
using System.Collections.Generic;

namespace TorriRa.Sdk
{
    /// <summary>
    /// Various utilities that concerns collections.
    /// </summary>
    public static class CollectionsUtil
    {
        /// <summary>
        /// Searches in list for the element.
        /// </summary>
        /// <typeparam name="T">type of elements contained in the list to search</typeparam>
        /// <param name="list">list to search</param>
        /// <param name="findCondition">The delegate that defines the conditions of the element to search for.</param>
        /// <param name="startFromHead">Search through the list from start to end.</param>
        /// <param name="elementFound">if found will provide the element retrieved</param>
        /// <param name="elementFoundIndex">if found will provide the index of the element retrieved; otherwise -1</param>
        /// <returns>true if found</returns>
        public static bool SearchInList<T>(IList<T> list, Predicate<T> findCondition, Boolean startFromHead, out T elementFound, out int elementFoundIndex)
        {
            // Both outputs are set first so they are defined on every return, including not found.
            // A null list throws at Count.
            elementFound = default(T);
            elementFoundIndex = -1;
            //if list is empty can't search in the list
            if (list.Count <= 0)
            {
                return false;
            }
            // endIndex is exclusive in both directions; with Count 3, a backward search visits 2,
            // 1, 0.
            int startIndex = startFromHead ? 0 : list.Count - 1;
            int endIndex = startFromHead ? list.Count : -1;
            int incrementValue = startFromHead ? 1 : -1;
            for (int tmpIndex = startIndex; tmpIndex != endIndex; tmpIndex += incrementValue)
            {
                // The first match in the search direction wins, so with duplicates the direction
                // decides which one is returned.
                if (findCondition(list[tmpIndex]))
                {
                    elementFound = list[tmpIndex];
                    elementFoundIndex = tmpIndex;
                    break;
                }
            }
            // A found index is always >= 0, so this separates found from not found even when the
            // element equals default(T).
            return elementFoundIndex >= 0;
        }

        /// <summary>
        /// Tries to get the item located at enumerable[index].
        /// </summary>
        /// <typeparam name="ItemType">Type of item in enumerable</typeparam>
        /// <param name="enumerable">The IEnumerable instance that we'd like to operate on</param>
        /// <param name="index">The index into enumerable that will provide the desired item</param>
        /// <param name="retrievedItem">The item retrieved</param>
        /// <returns>true if retrieved the item within enumerable at index; false otherwise</returns>
        public static bool TryGetEnumerableItemByIndex<ItemType>(IEnumerable enumerable, int index, out ItemType retrievedItem)
        {
            retrievedItem = default(ItemType);
            // A negative index throws, while an index past the end returns false.
            if (index < 0)
                throw new ArgumentException("index < 0");
            IList list = enumerable as IList;
            if (list != null)
            {
                if (list.Count > index)
                {
                    // Throws InvalidCastException when the item is not an ItemType.
                    retrievedItem = (ItemType)list[index];
                    return true;
                }
                else
                {
                    return false;
                }
            }
            int  enumerableIndex = 0;
            // Other enumerables are walked from the start, so the cost grows with the index.
            // foreach casts every item it passes, not only the one returned.
            foreach (ItemType item in enumerable)
            {
                if (enumerableIndex == index)
                {
                    retrievedItem = item;
                    return true;
                }
                ++enumerableIndex;
            }
            //didn't find the item at index
            return false;
        }

        /// <summary>
        /// Determines whether enumerable is empty or not.
        /// </summary>
        /// <param name="enumerable">The instance that provides enumeration of the collection</param>
        /// <returns>true if empty; false otherwise</returns>
        public static bool IsEnumerableEmpty(IEnumerable enumerable)
        {
            IList list = enumerable as IList;
            if (list != null)
            {
                // An IList answers from Count without being enumerated.
                return list.Count <= 0;
            }
            // Only the first item is read.
            foreach (var item in enumerable)
                return false;
            return true;
        }
    }
}
