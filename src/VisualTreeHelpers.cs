/*
 * Lists the direct children of a WPF dependency object lazily, taking logical-tree children for
 * framework and content elements and visual-tree children for any other object.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

public static class VisualTreeHelpers
{
	private static IEnumerable<DependencyObject> GetChildren(DependencyObject parent)
	{
		if (parent == null)
		{
			yield break;
		}
		if (parent is ContentElement || parent is FrameworkElement)
		{
			foreach (object current in LogicalTreeHelper.GetChildren(parent))
			{
				// Logical children can be plain objects such as strings, so only dependency
				// objects are returned.
				if (!(current is DependencyObject))
				{
					continue;
				}
				yield return (DependencyObject)current;
			}
			yield break;
		}
		// Reached only for objects that are neither kind, so their children come from the visual
		// tree by index.
		int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
		for (int i = 0; i < childrenCount; i++)
		{
			yield return VisualTreeHelper.GetChild(parent, i);
		}
	}
}
