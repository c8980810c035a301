using JalvaNex.Libraries.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelviDor.Mobile.Libraries.Utilities
{
	public static class ListExtensions
	{
		// Safely performs an action on every element in the list
		public static void ForEach<T>(this IList<T> source, Action<T> action)
		{
			source.SafeForEach(action);
		}

		// Checks if any of the list elements meets a condition. The condition is denoted by predicate param
		public static bool Exists<T>(this IList<T> source, Func<T, bool> predicate)
		{
			// Same as Any with the predicate; an empty list gives false.
			return source.Any(predicate);
		}

		// Removes all items based on a predicate
		public static bool RemoveAll<T>(this IList<T> source, Func<T, bool> filterPredicate)
		{
			return source.SafeRemoveAll(filterPredicate);
		}
	}
}
