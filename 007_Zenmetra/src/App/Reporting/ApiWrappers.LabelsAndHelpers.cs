/*
 * Builds pieces of an XML report for a shop and offers small helpers that the rest of the partial
 * class calls. Element names, attribute values and fixed texts all come from ResolveString, which
 * turns an integer key into a string through Resources2.ResourceLookup. BuildShopNode assembles
 * one subtree and advances the shared ColumnsPerPage counter on each call. TranslateLabel maps a
 * label key to display text through a dictionary built once and cached in
 * StringIndexTables.LabelIndex. The static constructor runs the startup warmup before it assigns
 * Logger, and the remaining static methods are thin typed wrappers over library and model calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace App.Reporting
{
	internal partial class ApiWrappers
	{
		/// <summary>
		/// Returns a detached element tree for the given document; the caller must append it, and
		/// each element is created in namespaceUri. The parameter value and the Amount property
		/// each end up as the text of a separate child.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private XmlNode BuildShopNode(XmlDocument document, double value)
		{
			// The attribute value and the label passed to TranslateLabel below use the same
			// resource key, 30850.
			XmlElement root = (XmlElement)CreateElement(document, ResolveString(63198), namespaceUri);
			SetElementAttribute(root, ResolveString(62848), ResolveString(30850));
			XmlNode node = null;
			XmlNode child = null;
			XmlNode grandChild = null;

			node = (XmlNode)CreateElement(document, ResolveString(63234), namespaceUri);
			SetInnerText(node, ResolveString(24776));
			AppendChildNode(root, node);

			node = (XmlNode)CreateElement(document, ResolveString(63252), namespaceUri);
			SetInnerText(node, ResolveString(24776));
			AppendChildNode(root, node);

			// These four elements nest from the inside out: rowElement goes into innerElement,
			// then middleElement, then outerElement, and only outerElement is attached to root. A
			// second sibling is added to middleElement before outerElement is closed.
			XmlElement outerElement = (XmlElement)CreateElement(document, ResolveString(63280), namespaceUri);
			XmlElement middleElement = (XmlElement)CreateElement(document, ResolveString(63304), namespaceUri);
			XmlElement innerElement = (XmlElement)CreateElement(document, ResolveString(63326), namespaceUri);
			XmlElement rowElement = (XmlElement)CreateElement(document, ResolveString(62786), namespaceUri);

			child = (XmlNode)CreateElement(document, ResolveString(63346), namespaceUri);
			// Key 30850 is registered at index 28 in TranslateLabel's table, so this text comes
			// from key 68282, provided the lookup returns equal strings for the same key.
			SetInnerText(child, TranslateLabel((string)ResolveString(30850)));
			AppendChildNode(rowElement, child);

			node = (XmlNode)CreateElement(document, ResolveString(62772), namespaceUri);
			child = (XmlNode)CreateElement(document, ResolveString(63078), namespaceUri);
			SetInnerText(child, ResolveString(16782));
			AppendChildNode(node, child);
			AppendChildNode(rowElement, node);
			AppendChildNode(innerElement, rowElement);
			AppendChildNode(middleElement, innerElement);

			node = (XmlNode)CreateElement(document, ResolveString(62772), namespaceUri);
			child = (XmlNode)CreateElement(document, ResolveString(63674), namespaceUri);
			SetInnerText(child, ResolveString(63696));
			AppendChildNode(node, child);
			AppendChildNode(middleElement, node);
			AppendChildNode(outerElement, middleElement);
			AppendChildNode(root, outerElement);

			node = (XmlNode)CreateElement(document, ResolveString(63000), namespaceUri);
			// The current counter value is written first and then incremented, so two calls in a
			// row emit 1 and 2 if the counter starts at 1. The counter is instance state, which
			// makes the call order matter.
			SetInnerText(node, ColumnsPerPage.ToString());
			AppendChildNode(root, node);
			ColumnsPerPage++;

			// This node holds a nested child/grandchild pair and then four more children whose
			// text all comes from key 63386.
			node = (XmlNode)CreateElement(document, ResolveString(62772), namespaceUri);
			child = (XmlNode)CreateElement(document, ResolveString(63534), namespaceUri);
			grandChild = (XmlNode)CreateElement(document, ResolveString(62772), namespaceUri);
			SetInnerText(grandChild, ResolveString(63550));
			AppendChildNode(child, grandChild);
			AppendChildNode(node, child);

			child = (XmlNode)CreateElement(document, ResolveString(63952), namespaceUri);
			SetInnerText(child, ResolveString(63982));
			AppendChildNode(node, child);

			child = (XmlNode)CreateElement(document, ResolveString(63360), namespaceUri);
			SetInnerText(child, ResolveString(63386));
			AppendChildNode(node, child);

			child = (XmlNode)CreateElement(document, ResolveString(63396), namespaceUri);
			SetInnerText(child, ResolveString(63386));
			AppendChildNode(node, child);

			child = (XmlNode)CreateElement(document, ResolveString(63424), namespaceUri);
			SetInnerText(child, ResolveString(63386));
			AppendChildNode(node, child);

			child = (XmlNode)CreateElement(document, ResolveString(63448), namespaceUri);
			SetInnerText(child, ResolveString(63386));
			AppendChildNode(node, child);
			AppendChildNode(root, node);

			node = (XmlNode)CreateElement(document, ResolveString(61838), namespaceUri);
			// Amount and value get the same resource-61164 string through ConcatObjects, but they
			// go into different elements.
			SetInnerText(node, ConcatObjects(Amount, ResolveString(61164)));
			AppendChildNode(root, node);

			node = (XmlNode)CreateElement(document, ResolveString(61798), namespaceUri);
			SetInnerText(node, ResolveString(63998));
			AppendChildNode(root, node);

			node = (XmlNode)CreateElement(document, ResolveString(63756), namespaceUri);
			SetInnerText(node, ConcatObjects(value, ResolveString(61164)));
			AppendChildNode(root, node);

			node = (XmlNode)CreateElement(document, ResolveString(29146), namespaceUri);
			SetInnerText(node, ResolveString(64012));
			AppendChildNode(root, node);

			return root;
		}
		/// <summary>
		/// Sorts the list in place by ascending Top with an exchange sort that takes O(n²)
		/// comparisons, and returns the same instance. Example: Tops [5,2,3] become [2,5,3] and
		/// then [2,3,5]. The sort is not stable: [3a,3b,1] becomes [1,3b,3a], because 3a is swapped
		/// with 1 past 3b.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private List<ApiWrappers.LabelElement> SortByTop(List<ApiWrappers.LabelElement> list)
		{
			ApiWrappers.LabelElement temp = null;
			// A null list, an empty list or a single-element list is returned unchanged.
			if (list == null || list.Count == 0 || list.Count == 1)
			{
				return list;
			}
			for (int outer = 0; outer < list.Count; outer++)
			{
				for (int inner = outer + 1; inner < list.Count; inner++)
				{
					if (list[outer].Top > list[inner].Top)
					{
						temp = list[outer];
						list[outer] = list[inner];
						list[inner] = temp;
					}
				}
			}
			return list;
		}
		/// <summary>
		/// Returns the empty string for a null label or for a label that is not in the table.
		/// Otherwise it returns the resource text that the switch selects for the label's index.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string TranslateLabel(string label)
		{
			string text = string.Empty;
			int index;
			if (label == null)
			{
				return text;
			}
			// The table is built on the first call and kept in a static field that later calls
			// reuse. The check and the assignment are not synchronized. The capacity of 30 matches
			// the thirty entries, and Dictionary.Add throws if two resolved keys are equal.
			if (StringIndexTables.LabelIndex == null)
			{
				Dictionary<string, int> table = new Dictionary<string, int>(30);
				table.Add((string)ResolveString(63576), 0);
				table.Add((string)ResolveString(64028), 1);
				table.Add((string)ResolveString(64042), 2);
				table.Add((string)ResolveString(64054), 3);
				table.Add((string)ResolveString(64066), 4);
				table.Add((string)ResolveString(64078), 5);
				table.Add((string)ResolveString(64092), 6);
				table.Add((string)ResolveString(64108), 7);
				table.Add((string)ResolveString(64120), 8);
				table.Add((string)ResolveString(64132), 9);
				table.Add((string)ResolveString(63728), 10);
				table.Add((string)ResolveString(63712), 11);
				table.Add((string)ResolveString(64144), 12);
				table.Add((string)ResolveString(64156), 13);
				table.Add((string)ResolveString(64170), 14);
				table.Add((string)ResolveString(64184), 15);
				table.Add((string)ResolveString(64196), 16);
				table.Add((string)ResolveString(64208), 17);
				table.Add((string)ResolveString(64220), 18);
				table.Add((string)ResolveString(64232), 19);
				table.Add((string)ResolveString(64244), 20);
				table.Add((string)ResolveString(64256), 21);
				table.Add((string)ResolveString(64268), 22);
				table.Add((string)ResolveString(64282), 23);
				table.Add((string)ResolveString(64294), 24);
				table.Add((string)ResolveString(64306), 25);
				table.Add((string)ResolveString(64318), 26);
				table.Add((string)ResolveString(64330), 27);
				table.Add((string)ResolveString(30850), 28);
				table.Add((string)ResolveString(64338), 29);
				StringIndexTables.LabelIndex = table;
			}
			if (!StringIndexTables.LabelIndex.TryGetValue(label, out index))
			{
				return text;
			}
			switch (index)
			{
			case 0:
				text = (string)ResolveString(64350);
				break;
			// Indices 1 and 2 are two different keys that share the same output text.
			case 1:
			case 2:
				text = (string)ResolveString(64478);
				break;
			case 3:
				text = (string)ResolveString(64604);
				break;
			case 4:
				text = (string)ResolveString(64650);
				break;
			case 5:
				text = (string)ResolveString(64776);
				break;
			case 6:
				text = (string)ResolveString(64900);
				break;
			case 7:
				text = (string)ResolveString(65026);
				break;
			case 8:
				text = (string)ResolveString(65152);
				break;
			case 9:
				text = (string)ResolveString(65282);
				break;
			case 10:
				text = (string)ResolveString(65430);
				break;
			case 11:
				text = (string)ResolveString(65578);
				break;
			case 12:
				text = (string)ResolveString(65730);
				break;
			case 13:
				text = (string)ResolveString(65860);
				break;
			case 14:
				text = (string)ResolveString(65986);
				break;
			case 15:
				text = (string)ResolveString(66120);
				break;
			case 16:
				text = (string)ResolveString(66250);
				break;
			case 17:
				text = (string)ResolveString(66378);
				break;
			case 18:
				text = (string)ResolveString(66508);
				break;
			case 19:
				text = (string)ResolveString(66670);
				break;
			case 20:
				text = (string)ResolveString(66922);
				break;
			case 21:
				text = (string)ResolveString(67170);
				break;
			case 22:
				text = (string)ResolveString(67412);
				break;
			case 23:
				text = (string)ResolveString(67648);
				break;
			case 24:
				text = (string)ResolveString(67774);
				break;
			case 25:
				text = (string)ResolveString(67898);
				break;
			case 26:
				text = (string)ResolveString(68028);
				break;
			case 27:
				text = (string)ResolveString(68150);
				break;
			case 28:
				text = (string)ResolveString(68282);
				break;
			case 29:
				text = (string)ResolveString(68408);
				break;
			}
			return text;
		}
		/// <summary>
		/// Performs a linear scan and returns the first node whose name matches according to
		/// StringMethodEquals, or null when nothing matches. The finally block disposes the
		/// enumerator even when the loop returns early with a match.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private XmlNode FindNodeByName(XmlNodeList nodes, string name)
		{
			IEnumerator enumerator = (IEnumerator)GetNodeListEnumerator(nodes);
			try
			{
				while (MoveNextEnumerator(enumerator))
				{
					XmlNode node = (XmlNode)GetEnumeratorCurrent(enumerator);
					if (StringMethodEquals(GetNodeName(node), name))
					{
						return node;
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					DisposeObject(disposable);
				}
			}
			return null;
		}
		/// <summary>
		/// Dependencies are warmed up before Logger is assigned, so the Logger lookup runs only
		/// after the startup initializer has finished.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static ApiWrappers()
		{
			InitializeDependencies();
			Logger = GetLogger(GetDeclaringType(GetCurrentMethod()));
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void InitializeDependencies()
		{
			Startup.Initializer.Warmup();
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object LoadDefaultValue()
		{
			return PrintTools.PrintCheckHelper.GetRootPath();
		}
		/// <summary>
		/// Returns object, so callers cast the result to string, as TranslateLabel does for its
		/// keys and results.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ResolveString(int c)
		{
			return Resources2.ResourceLookup.GetString2(c);
		}
		/// <summary>
		/// Both arguments are cast to string, so passing anything else throws InvalidCastException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object CombinePath(object c, object d)
		{
			return System.IO.Path.Combine((string)c, (string)d);
		}
		/// <summary>
		/// The argument must be a Zenmetra.Models.ShopInfo, or the cast throws. GetShopIdent below
		/// follows the same rule.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetShopType(object c)
		{
			return ((Zenmetra.Models.ShopInfo)c).ShopType;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetShopIdent(object c)
		{
			return ((Zenmetra.Models.ShopInfo)c).ShopIdent;
		}
		/// <summary>
		/// Formats with exactly two arguments, so the format string may refer only to {0} and {1}.
		/// Any higher index makes string.Format throw FormatException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object FormatString(object c, object d, object e)
		{
			return string.Format((string)c, d, e);
		}
	}
}
