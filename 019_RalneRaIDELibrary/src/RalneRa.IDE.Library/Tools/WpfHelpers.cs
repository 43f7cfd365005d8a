/*
 * Walks up a WPF element's visual or logical tree, collecting each parent from nearest to root,
 * and returns the first ancestor of a requested type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace RalneRa.IDE.Library.Tools
{
	public static class WpfHelpers
	{
		/// <summary>
		/// Returns null when obj is null, has no parent, or has no ancestor of type T.
		/// </summary>
		public static T FindNearestAncestor<T>(this DependencyObject obj) where T : DependencyObject => obj.FindVisualAncestors().OfType<T>().FirstOrDefault();

		public static List<DependencyObject> FindVisualAncestors(this DependencyObject obj) => FindAncestors(obj, VisualTreeHelper.GetParent);
		public static List<DependencyObject> FindLogicalAncestors(this DependencyObject obj) => FindAncestors(obj, LogicalTreeHelper.GetParent);

		private static List<DependencyObject> FindAncestors(DependencyObject obj, Func<DependencyObject, DependencyObject> getParentFunc)
		{
			var parents = new List<DependencyObject>();
			if (obj != null)
			{
				PopulateParentList(obj, parents, getParentFunc);
			}
			return parents;
		}

		private static void PopulateParentList(DependencyObject element, List<DependencyObject> ancestors, Func<DependencyObject, DependencyObject> getParentFunc)
		{
			// Recursion stops at the first null parent, so the list ends with the tree's root.
			var parent = getParentFunc(element);

			if (parent != null)
			{
				ancestors.Add(parent);
				PopulateParentList(parent, ancestors, getParentFunc);
			}
		}
	}
}
