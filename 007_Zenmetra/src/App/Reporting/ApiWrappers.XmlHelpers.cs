/*
 * Thin static wrappers that each take arguments typed as object, cast them to a concrete type (XML
 * DOM classes, enumerators, log4net loggers, settings models or the nested LabelElement) and make
 * one call or member access. The wrappers keep no state; callers carry results from one wrapper
 * into the next, for example GetNodeListEnumerator, then MoveNextEnumerator before each
 * GetEnumeratorCurrent, then DisposeObject. Every cast is unchecked, so an argument of the wrong
 * type throws InvalidCastException. Numeric parsing uses the current culture through Convert.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using log4net;

namespace App.Reporting
{
	internal partial class ApiWrappers
	{
		/// <summary>
		/// XmlDocument.Load replaces whatever the document held before with the parsed file
		/// contents.
		/// </summary>
		internal static void LoadXmlDocument(object document, object path)
		{
			((XmlDocument)document).Load((string)path);
		}

		internal static object GetChildNodes(object node)
		{
			return ((XmlNode)node).ChildNodes;
		}

		/// <summary>
		/// The XmlNodeList indexer returns null rather than throwing when index is at or past
		/// Count, so callers must check the result.
		/// </summary>
		internal static object GetNodeListItem(object nodeList, int index)
		{
			return ((XmlNodeList)nodeList)[index];
		}

		/// <summary>
		/// Attributes is null for node types that cannot carry attributes, such as text nodes.
		/// </summary>
		internal static object GetAttributes(object node)
		{
			return ((XmlNode)node).Attributes;
		}

		/// <summary>
		/// Returns null when no attribute has this name.
		/// </summary>
		internal static object GetAttributeByName(object attributes, object name)
		{
			return ((XmlAttributeCollection)attributes)[(string)name];
		}

		internal static object GetInnerText(object node)
		{
			return ((XmlNode)node).InnerText;
		}

		/// <summary>
		/// The == operator tolerates nulls: two nulls compare equal and one null compares unequal.
		/// </summary>
		internal static bool StringValueEquals(object first, object second)
		{
			return (string)first == (string)second;
		}

		/// <summary>
		/// Unlike StringValueEquals, a null first argument throws NullReferenceException because
		/// Equals is called on it.
		/// </summary>
		internal static bool StringMethodEquals(object first, object second)
		{
			return ((string)first).Equals((string)second);
		}

		internal static int GetNodeListCount(object nodeList)
		{
			return ((XmlNodeList)nodeList).Count;
		}

		internal static object GetNodeListEnumerator(object nodeList)
		{
			return ((XmlNodeList)nodeList).GetEnumerator();
		}

		internal static object GetEnumeratorCurrent(object enumerator)
		{
			return ((IEnumerator)enumerator).Current;
		}

		/// <summary>
		/// Must be called and return true before GetEnumeratorCurrent is valid for each item.
		/// </summary>
		internal static bool MoveNextEnumerator(object enumerator)
		{
			return ((IEnumerator)enumerator).MoveNext();
		}

		/// <summary>
		/// Throws InvalidCastException if the object does not implement IDisposable.
		/// </summary>
		internal static void DisposeObject(object disposable)
		{
			((IDisposable)disposable).Dispose();
		}

		/// <summary>
		/// Each settings getter returns the property value boxed as object, so the caller casts it
		/// back.
		/// </summary>
		internal static object GetPrintBarcode(object setting)
		{
			return ((Zenmetra.Models.DeliveryBillSettingInfo)setting).PrintBarcode;
		}

		internal static object GetOrderNo(object setting)
		{
			return ((Zenmetra.Models.DeliveryBillSettingInfo)setting).OrderNo;
		}

		internal static object GetMarginLeft(object setting)
		{
			return ((Zenmetra.Models.DeliveryBillSettingInfo)setting).MarginLeft;
		}

		/// <summary>
		/// A null string converts to 0; text such as "abc" throws FormatException, and "12.5" reads
		/// as 12.5 only where the culture uses a dot as decimal separator.
		/// </summary>
		internal static double ParseDouble(object value)
		{
			return Convert.ToDouble((string)value);
		}

		internal static object GetExceptionMessage(object exception)
		{
			return ((Exception)exception).Message;
		}

		/// <summary>
		/// string.Concat treats a null argument as empty, so ("a", null) gives "a".
		/// </summary>
		internal static object ConcatStrings(object first, object second)
		{
			return string.Concat((string)first, (string)second);
		}

		internal static void LogDebug(object log, object message)
		{
			((ILog)log).Debug(message);
		}

		internal static void SetElementText(object element, object text)
		{
			((LabelElement)element).Text = (string)text;
		}

		/// <summary>
		/// Same null and culture rules as ParseDouble, but returns a float.
		/// </summary>
		internal static float ParseSingle(object value)
		{
			return Convert.ToSingle((string)value);
		}

		internal static void SetElementWidth(object element, float width)
		{
			((LabelElement)element).Width = width;
		}

		internal static void SetElementHeight(object element, float height)
		{
			((LabelElement)element).Height = height;
		}

		internal static void SetElementTop(object element, float top)
		{
			((LabelElement)element).Top = top;
		}

		internal static void SetElementLeft(object element, float left)
		{
			((LabelElement)element).Left = left;
		}

		internal static object GetElementText(object element)
		{
			return ((LabelElement)element).Text;
		}

		internal static bool IsNullOrEmptyString(object value)
		{
			return string.IsNullOrEmpty((string)value);
		}

		internal static void SetElementImagePath(object element, object imagePath)
		{
			((LabelElement)element).ImagePath = (string)imagePath;
		}

		internal static object GetNameTable(object document)
		{
			return ((XmlDocument)document).NameTable;
		}

		/// <summary>
		/// A prefix must be registered here before SelectSingleNode or SelectNodes uses it in an
		/// XPath, or XPath evaluation fails.
		/// </summary>
		internal static void AddNamespace(object namespaceManager, object prefix, object uri)
		{
			((XmlNamespaceManager)namespaceManager).AddNamespace((string)prefix, (string)uri);
		}

		/// <summary>
		/// Returns the first matching node, or null when nothing matches.
		/// </summary>
		internal static object SelectSingleNode(object node, object xpath, object namespaceManager)
		{
			return ((XmlNode)node).SelectSingleNode((string)xpath, (XmlNamespaceManager)namespaceManager);
		}

		/// <summary>
		/// Setting InnerText replaces all existing children of the node with a single text node.
		/// </summary>
		internal static void SetInnerText(object node, object text)
		{
			((XmlNode)node).InnerText = (string)text;
		}

		internal static object GetMarginTop(object setting)
		{
			return ((Zenmetra.Models.DeliveryBillSettingInfo)setting).MarginTop;
		}

		/// <summary>
		/// Unlike ConcatStrings, this takes any objects and uses their string forms, with null
		/// treated as empty.
		/// </summary>
		internal static object ConcatObjects(object first, object second)
		{
			return string.Concat(first, second);
		}

		internal static object SelectNodes(object node, object xpath, object namespaceManager)
		{
			return ((XmlNode)node).SelectNodes((string)xpath, (XmlNamespaceManager)namespaceManager);
		}

		/// <summary>
		/// File.Delete does not throw when the file is already absent.
		/// </summary>
		internal static void DeleteFile(object path)
		{
			File.Delete((string)path);
		}

		/// <summary>
		/// Save overwrites an existing file at the path.
		/// </summary>
		internal static void SaveXmlDocument(object document, object path)
		{
			((XmlDocument)document).Save((string)path);
		}

		/// <summary>
		/// The format refers to the two arguments as {0} and {1}.
		/// </summary>
		internal static void LogErrorFormat(object log, object format, object first, object second)
		{
			((ILog)log).ErrorFormat((string)format, first, second);
		}

		internal static void LogError(object log, object message)
		{
			((ILog)log).Error(message);
		}

		internal static int GetShopId(object shop)
		{
			return ((Zenmetra.Models.ShopInfo)shop).ShopId;
		}

		internal static object GetShippingSettingModel(object shippingSetting, int id)
		{
			return ((Zenmetra.BLL.ShippingSetting)shippingSetting).GetModel(id);
		}

		internal static bool GetProductUrlFlag(object setting)
		{
			return ((Zenmetra.Models.ShippingSettingInfo)setting).ProductURL;
		}

		internal static bool FileExists(object path)
		{
			return File.Exists((string)path);
		}

		/// <summary>
		/// XmlNode.RemoveAll clears the attributes of an element as well as its child nodes.
		/// </summary>
		internal static void RemoveAllChildren(object node)
		{
			((XmlNode)node).RemoveAll();
		}

		/// <summary>
		/// A child already in the tree is moved rather than copied; a node created by a different
		/// document throws ArgumentException.
		/// </summary>
		internal static object AppendChildNode(object parent, object child)
		{
			return ((XmlNode)parent).AppendChild((XmlNode)child);
		}

		internal static int GetElementListCount(object elements)
		{
			return ((List<LabelElement>)elements).Count;
		}

		internal static float GetElementTop(object element)
		{
			return ((LabelElement)element).Top;
		}

		internal static float GetElementHeight(object element)
		{
			return ((LabelElement)element).Height;
		}

		internal static void LogErrorFormatSingle(object log, object format, object argument)
		{
			((ILog)log).ErrorFormat((string)format, argument);
		}

		/// <summary>
		/// Removes every trailing character found in the array, so "1,2,," trimmed with ',' gives
		/// "1,2".
		/// </summary>
		internal static object TrimEndChars(object value, object trimChars)
		{
			return ((string)value).TrimEnd((char[])trimChars);
		}

		/// <summary>
		/// A null string converts to 0, while "3.5" throws FormatException.
		/// </summary>
		internal static int ParseInt(object value)
		{
			return Convert.ToInt32((string)value);
		}

		internal static int GetNodeDictionaryCount(object nodes)
		{
			return ((Dictionary<int, XmlNode>)nodes).Count;
		}

		/// <summary>
		/// Throws ArgumentException when the child does not belong to this parent.
		/// </summary>
		internal static object RemoveChildNode(object parent, object child)
		{
			return ((XmlNode)parent).RemoveChild((XmlNode)child);
		}

		internal static object GetNodeName(object node)
		{
			return ((XmlNode)node).Name;
		}

		internal static object GetParentNode(object node)
		{
			return ((XmlNode)node).ParentNode;
		}

		/// <summary>
		/// The new element is not part of the tree until it is appended to a node.
		/// </summary>
		internal static object CreateElement(object document, object name, object namespaceUri)
		{
			return ((XmlDocument)document).CreateElement((string)name, (string)namespaceUri);
		}

		/// <summary>
		/// Creates the attribute or overwrites an existing one with the same name.
		/// </summary>
		internal static void SetElementAttribute(object element, object name, object value)
		{
			((XmlElement)element).SetAttribute((string)name, (string)value);
		}

		/// <summary>
		/// Converting a double to double returns the same value.
		/// </summary>
		internal static double ToDouble(double value)
		{
			return Convert.ToDouble(value);
		}

		internal static float GetElementWidth(object element)
		{
			return ((LabelElement)element).Width;
		}

		internal static float GetElementLeft(object element)
		{
			return ((LabelElement)element).Left;
		}

		internal static object GetElementImagePath(object element)
		{
			return ((LabelElement)element).ImagePath;
		}

		internal static object FormatString(object format, object argument)
		{
			return string.Format((string)format, argument);
		}

		/// <summary>
		/// Replaces every occurrence; an empty oldValue throws ArgumentException.
		/// </summary>
		internal static object ReplaceString(object value, object oldValue, object newValue)
		{
			return ((string)value).Replace((string)oldValue, (string)newValue);
		}

		/// <summary>
		/// Passes the value through unchanged and returns the helper's result.
		/// </summary>
		internal static object ForwardToHelper(object value)
		{
			return LoginSupport.ShopLoader.GetShopKey(value);
		}

		internal static object GetCurrentMethod()
		{
			// Reports the method that runs this call, which is this wrapper itself, so its
			// DeclaringType is ApiWrappers.
			return MethodBase.GetCurrentMethod();
		}

		internal static Type GetDeclaringType(object member)
		{
			return ((MemberInfo)member).DeclaringType;
		}

		internal static object GetLogger(Type type)
		{
			// log4net names the logger after the full name of the given type.
			return LogManager.GetLogger(type);
		}

		/// <summary>
		/// Holds one label's text, size, position and image path, read and written only through the
		/// accessor wrappers above.
		/// </summary>
		private class LabelElement
		{
			private string labelText;
			private float labelWidth;
			private float labelHeight;
			private float labelTop;
			private float labelLeft;
			private string labelImagePath;

			internal LabelElement()
			{
				// Text starts as an empty string, whereas ImagePath starts null and the four
				// floats start at 0.
				this.Text = "";
			}

			internal string Text
			{
				get
				{
					return this.labelText;
				}
				set
				{
					this.labelText = value;
				}
			}

			internal float Width
			{
				get
				{
					return this.labelWidth;
				}
				set
				{
					this.labelWidth = value;
				}
			}

			internal float Height
			{
				get
				{
					return this.labelHeight;
				}
				set
				{
					this.labelHeight = value;
				}
			}

			internal float Top
			{
				get
				{
					return this.labelTop;
				}
				set
				{
					this.labelTop = value;
				}
			}

			internal float Left
			{
				get
				{
					return this.labelLeft;
				}
				set
				{
					this.labelLeft = value;
				}
			}

			internal string ImagePath
			{
				get
				{
					return this.labelImagePath;
				}
				set
				{
					this.labelImagePath = value;
				}
			}
		}
	}
}
