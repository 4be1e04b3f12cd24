/*
 * Extension helpers for sequences and single values: they run an action over values and pass the
 * values on, cast each element with as, and copy elements into an existing list or a new
 * ObservableCollection. Every method walks its input straight away instead of deferring the work,
 * and each returns the collection or value it was given or built.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
namespace Lorvolia.SD.PCL.Utils.Extensions
{
    public static class EnumberableExtensions
    {
        /// <summary>
        /// Runs the action on every element at once, then returns the same source object, so a lazy
        /// source is enumerated again by whoever reads the result.
        /// </summary>
        public static IEnumerable<T> Foreach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T element in source)
            {
                action.Invoke(element);
            }
            return source;
        }
        public static T Do<T>(this T element, Action<T> action)
        {
            action.Invoke(element);
            return element;
        }
        /// <summary>
        /// Keeps one entry per input element in the same order; an element that is not a TOut
        /// becomes null, so casting ["a", a Uri] to string yields ["a", null].
        /// </summary>
        public static IEnumerable<TOut> ToDifferentType<TOut, TIn>(this IEnumerable<TIn> list) where TOut : class where TIn : class
        {
            var otherList = new List<TOut>();
            foreach (TIn element in list)
            {
                otherList.Add(element as TOut);
            }
            return otherList;
        }
        public static IEnumerable<T> AddRange<T>(this IList<T> thisList, IEnumerable<T> list)
        {
            foreach (T element in list)
            {
                thisList.Add(element);
            }
            return thisList;
        }
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> list) where T : class
        {
            var otherList = new ObservableCollection<T>();
            foreach (T element in list)
            {
                otherList.Add(element);
            }
            return otherList;
        }
    }
}
