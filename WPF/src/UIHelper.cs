/*
 * Static helpers that walk the WPF visual and logical trees up and down to find elements by type,
 * name or predicate, refresh every data binding on an element or a whole subtree, and build a
 * composite collection that starts with a placeholder item. The icon helpers decode an embedded
 * icon or a given URI into a window icon and turn stored bytes into a frozen bitmap. They also map
 * a file name's extension through the registry and Shell32 to an Icon, and then to WPF bitmap
 * frames. The tree searches share no state, and each can be called on its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WF = System.Windows.Forms;


/// <summary>
/// Useful functions for a WPF application to manipulate the UI
/// </summary>
namespace WPF
{
    public class UIHelper
    {
        /// <summary>
        /// Native imports for the icon helpers: ExtractIcon is called with the handle from
        /// GetModuleHandle, and the icon handle it returns is wrapped by Icon.FromHandle.
        /// </summary>
        [DllImport("Kernel32.dll")]
        private static extern int GetModuleHandle(string lpModuleName);

        [DllImport("Shell32.dll")]
        private static extern IntPtr ExtractIcon(int hInst, string lpszExeFileName, int nIconIndex);

        /// <summary>
        /// Public so callers can release icon handles from these helpers, because an Icon made with
        /// Icon.FromHandle does not own its handle.
        /// </summary>
        [DllImport("User32.dll")]
        public static extern int DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// Wraps a raw window handle as a Windows Forms IWin32Window, so WinForms APIs that take an
        /// owner window can be given a WPF window; GetIWin32WindowFromVisual creates it.
        /// </summary>
        public class WindowWrapper : WF.IWin32Window
        {
            public WindowWrapper(IntPtr handle)
            {
                this.Handle = handle;
            }

            public IntPtr Handle { get; private set; }
        }

        /// <summary>
        /// Find parent
        /// </summary>
        /// <param name="child">Current object</param>
        /// <returns>Parent object</returns>
        static public T TryFindParent<T>(DependencyObject child) where T : DependencyObject
        {
            // Walks up the visual tree one parent per recursive call and returns the nearest
            // ancestor of type T, never the child itself. VisualTreeHelper.GetParent throws for an
            // object that is not a Visual or Visual3D, such as a content element; the catch turns
            // that, and any other failure, into null, the same result as reaching the root.
            try
            {
                // Get parent item
                DependencyObject parentObject = VisualTreeHelper.GetParent(child);
                // We’ve reached the end of the tree
                if (parentObject == null)
                {
                    return null;
                }
                // Check if the parent matches the type we're looking for
                T parent = parentObject as T;
                if (parent != null)
                {
                    return parent;
                }
                else
                {
                    // Use recursion to proceed with next level
                    return TryFindParent<T>(parentObject);
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Same upward search as TryFindParent but over the logical tree, so it can pass through
        /// elements that only have a logical parent; unlike TryFindParent there is no catch, so
        /// exceptions reach the caller.
        /// </summary>
        static public T TryFindLogicalParent<T>(DependencyObject child) where T : DependencyObject
        {
            var parent = LogicalTreeHelper.GetParent(child);
            if (parent == null)
            {
                return null;
            }

            var parentAsT = parent as T;
            if (parentAsT != null)
            {
                return parentAsT;
            }
            return TryFindLogicalParent<T>(parent);
        }

        /// <summary>
        /// The element itself is tested first, so a T passed in is returned as is. The loop ends
        /// with null at the root, and also when a visual ancestor is not a UIElement, because the
        /// as cast then yields null.
        /// </summary>
        static public T FindVisualParent<T>(UIElement element) where T : UIElement
        {
            UIElement parent = element;
            while (parent != null)
            {
                T correctlyTyped = parent as T;
                if (correctlyTyped != null)
                {
                    return correctlyTyped;
                }

                parent = VisualTreeHelper.GetParent(parent) as UIElement;
            }
            return null;
        }

        /// <summary>
        /// Try to find all the children of a given type from a given root element
        /// </summary>
        static public HashSet<T> TryFindChildren<T>(DependencyObject dependencyObject, Func<T, bool> predicate) where T : DependencyObject
        {
            // Creates the set that the private overload fills while it recurses, so every level
            // adds into one shared collection and each match is stored once; the set's iteration
            // order need not follow tree order.
            var resultList = new HashSet<T>();
            TryFindChildren<T>(dependencyObject, predicate, resultList);
            return resultList;
        }

        /// <summary>
        /// Private function used to try to find all the children of a given type from a given root element
        /// Must be used in order to use a HashSet result
        /// </summary>
        private static void TryFindChildren<T>(DependencyObject dependencyObject, Func<T, bool> predicate, HashSet<T> result) where T : DependencyObject
        {
            if (result == null)
            {
                result = new HashSet<T>();
            }

            if (dependencyObject == null)
            {
                return;
            }

            // The root itself is tested too, so it can be in the result; the search then goes on
            // into every visual child whether or not the current node matched, so all matches in
            // the subtree are collected.
            if ((dependencyObject is T) && predicate((T)dependencyObject))
            {
                result.Add((T)dependencyObject);
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(dependencyObject); i++)
            {
                TryFindChildren(VisualTreeHelper.GetChild(dependencyObject, i), predicate, result);
            }
        }

        /// <summary>
        /// Method to find a visual child by type
        /// </summary>
        static public T GetVisualChild<T>(Visual parent) where T : Visual
        {
            // Depth-first search below parent that leaves parent itself out: each child is tested,
            // then its own subtree, before the next sibling, and the first T found ends the loop.
            // Returns null when nothing matches or parent has no children.
            T child = default(T);

            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }

        /// <summary>
        /// Try to find a child by it's element name in the element tree
        /// </summary>
        static public T TryFindChild<T>(DependencyObject dependencyObject, string childName)
         where T : DependencyObject
        {
            // Confirm parent is valid. 
            T foundChild = null;
            // Depth-first over the visual tree below dependencyObject, which is not itself tested.
            // A child that is not a T is searched beneath. A child that is a T is returned when
            // childName is null or empty, or when it is a FrameworkElement with that Name. A T
            // whose name does not match is searched beneath, so a same-typed element nested inside
            // another T is found by name too.
            if (dependencyObject != null)
            {
                int childrenCount = VisualTreeHelper.GetChildrenCount(dependencyObject);
                for (int i = 0; i < childrenCount; i++)
                {
                    var child = VisualTreeHelper.GetChild(dependencyObject, i);
                    // If the child is not of the request child type child
                    T childType = child as T;
                    if (childType == null)
                    {
                        // recursively drill down the tree
                        foundChild = TryFindChild<T>(child, childName);

                        // If the child is found, break so we do not overwrite the found child. 
                        if (foundChild != null) break;
                    }
                    else if (!string.IsNullOrEmpty(childName))
                    {
                        var frameworkElement = child as FrameworkElement;
                        // If the child's name is set for search
                        if (frameworkElement != null && frameworkElement.Name == childName)
                        {
                            // if the child's name is of the request name
                            foundChild = child as T;
                            break;
                        }
                        foundChild = TryFindChild<T>(child, childName);
                        if (foundChild != null) break;
                    }
                    else
                    {
                        // child element found.
                        foundChild = child as T;
                        break;
                    }
                }
            }

            return foundChild;
        }

        /// <summary>
        /// Try to find a child by searching in it's tree by using a predicate
        /// </summary>
        static public T TryFindChild<T>(DependencyObject dependencyObject, Func<T, bool> predicate) where T : DependencyObject
        {
            // Unlike the name-based overload, the start object itself is tested, and the search
            // goes on below every node whether or not it is a T. It returns the first match in
            // depth-first pre-order, or null.
            if (dependencyObject == null)
            {
                return null;
            }

            if ((dependencyObject is T) && predicate((T)dependencyObject))
            {
                return (T)dependencyObject;
            }

            T foundChild = null;
            int numVisuals = VisualTreeHelper.GetChildrenCount(dependencyObject);
            for (int i = 0; i < numVisuals; i++)
            {
                var v = VisualTreeHelper.GetChild(dependencyObject, i);
                foundChild = TryFindChild<T>(v, predicate);
                // The predicate runs a second time on a match returned from below, so a predicate
                // with side effects runs twice for it.
                if ((foundChild != null) && predicate(foundChild))
                {
                    return foundChild;
                }
            }

            return null;
        }

        /// <summary>
        /// Find an ancestor of a given type
        /// </summary>
        public static T FindInTree<T>(DependencyObject start) where T : class
        {
            // Starts with start itself and climbs the visual tree until an object that is a T is
            // found; because T is only constrained to class, it can be an interface. Returns null
            // at the root or when start is null.
            while (start != null && !(start is T))
            {
                start = VisualTreeHelper.GetParent(start);
            }
            return start as T;
        }

        /// <summary>
        /// Pre-order walk of the visual subtree. The action runs on a node unless action is null or
        /// skipActionCondition returns true for it. stopCondition is only consulted for nodes where
        /// the action did not run, and if it returns true that node's children are skipped;
        /// children of nodes where the action ran are always visited.
        /// </summary>
        public static void ApplyActionOnDependencyObjectsReccursive(DependencyObject dependencyObject, Action<DependencyObject> action, Predicate<DependencyObject> skipActionCondition, Predicate<DependencyObject> stopCondition)
        {
            if (dependencyObject == null)
            {
                return;
            }

            if (action != null && (skipActionCondition == null || (skipActionCondition != null && !skipActionCondition(dependencyObject))))
            {
                action(dependencyObject);
            }
            else if (stopCondition != null && stopCondition(dependencyObject))
            {
                return;
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(dependencyObject); i++)
            {
                ApplyActionOnDependencyObjectsReccursive(VisualTreeHelper.GetChild(dependencyObject, i), action, skipActionCondition, stopCondition);
            }
        }

        public static void RefreshBindings(DependencyObject dependencyObject)
        {
            // Reflection collects the public fields whose declared type is exactly
            // DependencyProperty, including static ones inherited from base classes through
            // FlattenHierarchy; for a TextBox that includes TextBox.TextProperty and
            // FrameworkElement.DataContextProperty. Each one is read with a null target, which
            // works for static fields. Attached properties declared on other classes are not
            // found.
            var depProps = dependencyObject.GetType().GetFields(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy)

                .Where(info => info.FieldType == typeof(DependencyProperty));

            foreach (var depProp in depProps)
            {
                var dp = (DependencyProperty)depProp.GetValue(null);
                // For each bound property, UpdateTarget pulls the source value into the target
                // again; properties without a binding are left alone.
                if (BindingOperations.IsDataBound(dependencyObject, dp))
                {
                    var bindingExpression = BindingOperations.GetBindingExpression(dependencyObject, dp);
                    if (bindingExpression != null)
                    {
                        bindingExpression.UpdateTarget();
                    }
                }
            }
        }

        public static void RefreshBindingsReccursive(DependencyObject dependencyObject)
        {
            // Runs RefreshBindings on the element and on every visual descendant, with no skip or
            // stop condition.
            ApplyActionOnDependencyObjectsReccursive(dependencyObject, RefreshBindings, null, null);
        }

        /// <summary>
        /// Reads the DataContext of an event sender, checking content elements before framework
        /// elements. Returns default(T), which is null for reference types, when the sender is
        /// neither kind or its DataContext is not a T, including when the DataContext is null.
        /// </summary>
        public static T GetDataContextFromSenderOfType<T>(object sender)
        {
            T retour = default(T);

            if (sender is FrameworkContentElement && (sender as FrameworkContentElement).DataContext is T)
            {
                retour = (T)((sender as FrameworkContentElement).DataContext);
            }
            else if (sender is FrameworkElement && (sender as FrameworkElement).DataContext is T)
            {
                retour = (T)((sender as FrameworkElement).DataContext);
            }

            return retour;
        }

        public static CompositeCollection GetCompositeCollection<T, TItemType>(IEnumerable<T> collection, string emptyElementName)
       where TItemType : ListBoxItem, new()
        {
            // Builds a collection whose first entry is a new TItemType item showing
            // emptyElementName, followed by the items of collection through a CollectionContainer,
            // so a list control can offer a placeholder choice ahead of the real items.
            var retour = new CompositeCollection();
            var collectionContainer = new CollectionContainer();
            collectionContainer.Collection = collection;
            retour.Add(new TItemType { Content = emptyElementName });
            retour.Add(collectionContainer);
            return retour;
        }

        /// <summary>
        /// Add the standard application icon to a window
        /// </summary>
        public static void SetStandardIcon(Window w)
        {
            // Decodes the icon resource embedded in this assembly and picks the frame that is 48
            // pixels wide with 32 bits per pixel; if no frame matches, FirstOrDefault yields null
            // and the window's icon is cleared. Any failure, such as a missing resource, is
            // swallowed and leaves the icon unchanged.
            try
            {
                // Conversion to an Icon
                var ibd = new IconBitmapDecoder(new Uri("pack://application:,,,/CYRIVEL;component/Images/qualeria_logo.ico"), BitmapCreateOptions.None, BitmapCacheOption.Default);
                w.Icon = ibd.Frames.FirstOrDefault((f) => f.PixelWidth == 48 && f.Format.BitsPerPixel == 32);
            }
            catch
            {
            }
        }

        public static void SetIcon(Window w, Uri iconUri, bool isIconFormat)
        {
            // With isIconFormat false, the URI is decoded as a multi-frame icon and the 48-pixel,
            // 32-bit frame is chosen, or null if there is none. With true, the URI is loaded as a
            // single BitmapFrame. Errors are swallowed, as in SetStandardIcon.
            try
            {
                // Conversion to an Icon
                if (!isIconFormat)
                {
                    var ibd = new IconBitmapDecoder(iconUri, BitmapCreateOptions.None, BitmapCacheOption.Default);
                    w.Icon = ibd.Frames.FirstOrDefault((f) => f.PixelWidth == 48 && f.Format.BitsPerPixel == 32);
                }
                else
                {
                    w.Icon = BitmapFrame.Create(iconUri, BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.None);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Method to convert image from database to WPF image object
        /// </summary>
        /// <param name="bytes">Byte array containing the image information</param>
        /// <returns>BitMamImage of the supplied bytes</returns>
        public static BitmapImage ConvertBytesToImage(byte[] bytes)
        {
            // Passes no decode sizes, so the image is decoded at its stored size.
            return ConvertBytesToImage(bytes, null, null);
        }

        public static BitmapImage ConvertBytesToImage(byte[] bytes, int? pixelHeight, int? pixelWidth)
        {
            BitmapImage image = null;

            // Null or empty input returns null without creating an image.
            if (bytes != null && bytes.Length > 0)
            {
                // create new bitmapimage
                image = new System.Windows.Media.Imaging.BitmapImage();

                // OnLoad caching reads all the bytes during EndInit, which lets the stream be
                // disposed when the using block ends; Freeze then makes the image read-only, so it
                // can be handed to other threads.
                try
                {
                    // create memory stream with the image bytes from DB
                    using (MemoryStream ms = new MemoryStream(bytes))
                    {
                        // BitmapImage.EndInit must be called before it can be used
                        image.BeginInit();
                        // Setting only one decode size makes WPF scale the other to keep the
                        // aspect ratio; for example, a 400 by 200 picture with pixelHeight 50 and
                        // no width decodes to 100 by 50.
                        if (pixelHeight.HasValue)
                        {
                            image.DecodePixelHeight = pixelHeight.Value;
                        }
                        if (pixelWidth.HasValue)
                        {
                            image.DecodePixelWidth = pixelWidth.Value;
                        }
                        // Indicate usage of original byte stream and cache fully on load!
                        image.CacheOption = BitmapCacheOption.OnLoad;

                        // assign a memory stream as image source
                        image.StreamSource = ms;

                        // call EndInit before using the image
                        image.EndInit();

                        // Freeze can only be called when the MemoryStream is within the using of the stream...
                        image.Freeze();

                    }
                }
                catch
                {
                    // Corrupt or unsupported bytes end here: the partly initialised image is
                    // discarded and null is returned, the same as for empty input.
                    return null;
                }
            }

            return image;
        }

        #region Icon conversion tools

        public static BitmapFrame GetFileTypeIconAsBitmapFrame(string fileName)
        {
            // Chains the registry lookup and the frame conversion. It returns null when the name
            // has no extension, because FileNameToIcon then gives null and the frame list is
            // empty.
            using (Icon icon = FileNameToIcon(fileName))
            {
                return IconToBitmapFrames(icon).FirstOrDefault();
            }
        }

        /// <summary>
        /// Convert icon (from a filename) to a BitmapFrame (WPF BitmapImage)
        /// </summary>
        public static IEnumerable<BitmapFrame> IconToBitmapFrames(Icon icon)
        {
            // The Icon is written into a memory stream in icon format so WPF's icon decoder can
            // expose each size it holds as a separate frame; a null icon gives an empty sequence
            // rather than null.
            if (icon != null)
            {
                MemoryStream iconStream = new MemoryStream();
                icon.Save(iconStream);
                iconStream.Position = 0;
                var decoder = new IconBitmapDecoder(iconStream, BitmapCreateOptions.None, BitmapCacheOption.Default);
                return decoder.Frames;
            }
            return new BitmapFrame[0];
        }

        /// <summary>
        /// Gets a sys shell icon.
        /// </summary>
        /// <param name="icNo">
        /// The index.
        /// </param>
        /// <returns>
        /// The Shell32.dll icon at the index as a <see cref="Icon"/>.
        /// </returns>
        private static Icon GetSysIcon(int icNo)
        {
            // Loads the icon at the given index from Shell32.dll and wraps its handle;
            // FileNameToIcon uses it for .exe files and as its fallback.
            return Icon.FromHandle(ExtractIcon(GetModuleHandle(string.Empty), @"Shell32.dll", icNo));
        }

        /// <summary>
        /// Retrieve the icon associated with the filename.
        /// </summary>
        /// <param name="fileName">
        /// filename to query.
        /// </param>
        /// <returns>
        ///  The Icon for the file type or null if no match
        /// </returns>
        public static Icon FileNameToIcon(string fileName)
        {
            // Check if filename has an extension. Not sure if test is required
            if (!Path.HasExtension(fileName ?? ""))
            {
                return null;
            }

            // Extract file extension info from file name
            string fileExt = Path.GetExtension(fileName);

            // treat file extension .exe separately. it needs special handling through the API's
            if (fileExt == ".exe")
            {
                return GetSysIcon(2); // Shell32.dll '.exe' icon (icon index=2)
            }

            // Start retrieve associated icon
            // Get the sub key that contains info about this extension
            Microsoft.Win32.RegistryKey subKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(fileExt);

            // Two registry lookups under HKEY_CLASSES_ROOT: the default value of the extension
            // key, for example .txt, names a file type key, and that key's DefaultIcon default
            // value holds a path and an optional index separated by a comma. The .exe test above
            // is case-sensitive, so .EXE goes through this registry path.
            if (subKey != null)
            {
                // Get the sub key that references to the sub key that contains info about this extension
                string ext = Convert.ToString(subKey.GetValue(""));
                subKey.Dispose();
                subKey = string.IsNullOrEmpty(ext) ? null : Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(ext);
                if (subKey != null)
                {
                    // Open the sub key that contains association to the icon
                    Microsoft.Win32.RegistryKey typeKey = subKey;
                    subKey = subKey.OpenSubKey("DefaultIcon");
                    typeKey.Dispose();
                    if (subKey != null)
                    {
                        // Extract icon reference to be passed down into the API call

                        object iconValue = subKey.GetValue("");
                        subKey.Dispose();
                        string[] strIconPath = iconValue.ToString().Split(new[] { ',' });
                        int iIconIndex = 0;

                        // Check for multiple values
                        if (null != strIconPath && strIconPath.Length > 1)
                        {
                            // For a value such as "file.dll,3" the split gives the path "file.dll"
                            // and the index 3; with no comma, the index stays 0.
                            iIconIndex = Convert.ToInt32(strIconPath[1]);
                        }

                        //----------- Start Icon extraction given a file name using the API calls -----------

                        // Get the handle to the icon

                        IntPtr hIcon = ExtractIcon(GetModuleHandle(string.Empty), strIconPath[0], iIconIndex);

                        // A zero handle means no icon was extracted, and control falls through to
                        // the Shell32 fallback, as it does when any registry key is missing.
                        if (hIcon != IntPtr.Zero)
                        // If non-zero then return icon associated with the file
                        {
                            Icon icon = (Icon)Icon.FromHandle(hIcon).Clone();
                            DestroyIcon(hIcon);
                            return icon;
                        }
                    }
                }
            }

            // No icon found so return Shell32.dll Icon
            return GetSysIcon(0); // shell32.dll .txt icon (icon idx = 0)
        }
        #endregion

        /// <summary>
        /// Helper to get IWin32Window object from a Visual (this works for System.Window)
        /// </summary>
        public static WF.IWin32Window GetIWin32WindowFromVisual(Visual visual)
        {
            // PresentationSource.FromVisual gives null for a visual not connected to a
            // presentation source, for example a window that has not been shown yet, and then null
            // is returned. Otherwise the HWND of the hosting source is wrapped so it can be passed
            // as an owner window to Windows Forms APIs.
            var source = PresentationSource.FromVisual(visual) as System.Windows.Interop.HwndSource;
            if (source == null)
            {
                return null;
            }
            // or can setup HwndSource earlier on (ie, in window constructor or in Loaded event) and hang onto it
            return new WindowWrapper(source.Handle);
        }
    }
}
