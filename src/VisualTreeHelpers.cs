using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;

public static class VisualTreeHelpers
{
	private static IEnumerable<DependencyObject> GetChildren(DependencyObject parent)
	{
		if ((object)parent == null)
		{
			yield break;
		}
		// A ContentElement is not a Visual, so it must take the logical path.
		if (parent is ContentElement || parent is FrameworkElement)
		{
			foreach (object current in LogicalTreeHelper.GetChildren(parent))
			{
				// Logical children can be plain data such as strings; those are skipped.
				if (!(current is DependencyObject))
				{
					continue;
				}
				DependencyObject child = (DependencyObject)current;
				yield return child;
			}
			yield break;
		}
		int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
		for (int i = 0; i < childrenCount; i++)
		{
			DependencyObject dependencyObject = VisualTreeHelper.GetChild(parent, i);
			yield return dependencyObject;
		}
	}
}
