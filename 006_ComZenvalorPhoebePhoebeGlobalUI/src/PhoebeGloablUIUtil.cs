/*
 * Independent WPF helpers that share no state. They cover invoking a non-public On-prefixed method
 * by reflection, walking the tree up by type or down by name or exact type, cloning an element
 * through a XAML round trip, and checking a text box for blocked words. MouseUtilities reads the
 * cursor through user32 and offsets it relative to a visual. FocusVisualTreeChanger is an
 * inheritable attached property that clears FocusVisualStyle on the elements it reaches.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Markup;
using System.Runtime.InteropServices;
using System.IO;
using System.Xml;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.FManager;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    public class PhoebeGloablUIUtil
    {
        /// <summary>
        /// Looks for a non-public instance method named "On" plus eventName and invokes it with no
        /// arguments, so the target must be parameterless. Nothing happens when instance is null or
        /// no such method exists.
        /// </summary>
        public static void HackCallEvent(object instance, string eventName, EventArgs args)
        {
            if (instance == null)
            {
                return;
            }
            MethodInfo methodInfo = instance.GetType().GetMethod("On" + eventName, BindingFlags.NonPublic | BindingFlags.Instance);
            if (methodInfo != null)
            {
                methodInfo.Invoke(instance, null);
            }
        }

        /// <summary>
        /// The search starts at the child's parent, so the child itself is never returned even if
        /// it is a T. Each level recurses once, and the result is null once the tree root is
        /// passed.
        /// </summary>
        public static T TryFindParent<T>(DependencyObject child) where T : DependencyObject
        {
            //get parent item
            DependencyObject parentObject = GetParentObject(child);

            //we've reached the end of the tree
            if (parentObject == null) return null;

            //check if the parent matches the type we're looking for
            T parent = parentObject as T;
            if (parent != null)
                return parent;
            else
                //use recursion to proceed with next level
                return TryFindParent<T>(parentObject);
        }

        /// <summary>
        /// Content elements are not Visuals, so VisualTreeHelper cannot be used on them. They fall
        /// back to their content parent first, then their logical Parent.
        /// </summary>
        private static DependencyObject GetParentObject(DependencyObject child)
        {
            if (child == null)
                return null;

            //handle content elements separately
            ContentElement contentElement = child as ContentElement;
            if (contentElement != null)
            {
                DependencyObject parent = ContentOperations.GetParent(contentElement);
                if (parent != null)
                    return parent;

                FrameworkContentElement frameworkContentElement = contentElement as FrameworkContentElement;
                return frameworkContentElement == null ? null : frameworkContentElement.Parent;
            }

            return VisualTreeHelper.GetParent(child);
        }

        /// <summary>
        /// Pre-order, depth-first search that returns the first match. ApplyTemplate runs before
        /// counting children so that template parts exist in the visual tree.
        /// </summary>
        public static Visual GetDescendantByName(Visual element, string name)
        {
            if (element == null)
                return null;
            // Visuals that are not FrameworkElements never match by name but are still searched
            // through.
            if (element is FrameworkElement && (element as FrameworkElement).Name == name)
                return element;

            Visual foundElement = null;
            if (element is FrameworkElement)
                (element as FrameworkElement).ApplyTemplate();
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                Visual visual = VisualTreeHelper.GetChild(element, i) as Visual;
                foundElement = GetDescendantByName(visual, name);
                if (foundElement != null)
                    break;
            }
            return foundElement;
        }
        /// <summary>
        /// The type must match exactly, so an instance of a subclass of type is not returned.
        /// </summary>
        public static Visual GetDescendantByType(Visual element, Type type)
        {
            if (element == null)
                return null;
            if (element.GetType() == type)
                return element;

            Visual foundElement = null;
            if (element is FrameworkElement)
                (element as FrameworkElement).ApplyTemplate();
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                Visual visual = VisualTreeHelper.GetChild(element, i) as Visual;
                foundElement = GetDescendantByType(visual, type);
                if (foundElement != null)
                    break;
            }
            return foundElement;
        }

        /// <summary>
        /// XAML serialization and parsing produce a new, separate object tree. Anything XamlWriter
        /// cannot serialize is absent from the copy.
        /// </summary>
        public static object CloneElement(object elementToClone)
        {
            string elementXaml = XamlWriter.Save(elementToClone);
            StringReader stringReader = new StringReader(elementXaml);
            XmlReader xmlReader = new XmlTextReader(stringReader);
            return XamlReader.Load(xmlReader);
        }

        //名称有敏感词不通过
        public static bool HasKeyWords(TextBox tTextBox, string tipWord)
        {
            // Whitespace-only or empty text returns false without consulting the word list.
            string tStr = tTextBox.Text.Clone() as string;
            tStr = tStr.Trim();
            if (String.IsNullOrEmpty(tStr)) return false;
            if (KeyWordsManage.IsCheckWords(tStr))
            {
                // The tip is anchored to the text box and prefixes the caller's word to the
                // localized message.
                ErrorTip.ShowTip(tipWord + PhoebeGlobalUtil.GetStringByID("SID_Public_HasErrorKeyWords"), tTextBox);
                return true;
            }
            return false;
        }
    }

    public class MouseUtilities
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct Win32Point
        {
            public int X;
            public int Y;
        };

        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(ref Win32Point pt);

        [DllImport("user32.dll")]
        private static extern bool ScreenToClient(IntPtr hwnd, ref Win32Point pt);

        /// <summary>
        /// GetCursorPos gives screen pixels, and ScreenToClient makes them relative to the window's
        /// client area. The visual's own offset inside the root visual is then subtracted. For
        /// example, a cursor at client (300,200) over a visual placed at (100,50) gives (200,150).
        /// </summary>
        public static Point GetMousePosition(Visual relativeTo)
        {
            Win32Point mouse = new Win32Point();
            GetCursorPos(ref mouse);
            System.Windows.Interop.HwndSource presentationSource = (System.Windows.Interop.HwndSource)PresentationSource.FromVisual(relativeTo);
            ScreenToClient(presentationSource.Handle, ref mouse);
            GeneralTransform transform = relativeTo.TransformToAncestor(presentationSource.RootVisual);
            Point offset = transform.Transform(new Point(0, 0));
            Point point = new Point(mouse.X - offset.X, mouse.Y - offset.Y);
            return point;
        }

        #region  获得鼠标的全局坐标

        /// <summary>
        /// 获得鼠标的全局坐标
        /// </summary>
        /// <returns></returns>
        public static Point GetCurMousePosition()
        {
            // Screen coordinates straight from user32, with no window or visual adjustment.
            Win32Point mouse = new Win32Point();
            GetCursorPos(ref mouse);
            Point point = new Point(mouse.X, mouse.Y);
            return point;
        }
        #endregion
    }

    public class FocusVisualTreeChanger
    {
        /// <summary>
        /// Because of Inherits, setting true on a container reaches every descendant, and the
        /// callback clears each descendant's focus visual.
        /// </summary>
        public static readonly DependencyProperty IsChangedProperty =
            DependencyProperty.RegisterAttached("IsChanged",
                                typeof(bool),
                                typeof(FocusVisualTreeChanger),
                                new FrameworkPropertyMetadata(false,
                                 FrameworkPropertyMetadataOptions.Inherits, IsChangedCallback));

        public static bool GetIsChanged(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsChangedProperty);
        }

        public static void SetIsChanged(DependencyObject obj, bool value)
        {
            obj.SetValue(IsChangedProperty, value);
        }

        private static void IsChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a change to true acts. Setting false later does not restore any style.
            if ((bool)e.NewValue)
            {
                FrameworkContentElement element = d as FrameworkContentElement;
                if (element != null)
                {
                    element.FocusVisualStyle = null;
                    return;
                }

                FrameworkElement elem = d as FrameworkElement;
                if (elem != null)
                {
                    elem.FocusVisualStyle = null;
                }
    
            }
        }
    }
    public class PhoebeGlobalUI
    {
        public PhoebeGlobalUI()
        {
        }
    }
}
