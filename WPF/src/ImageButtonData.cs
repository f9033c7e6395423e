/*
 * Holds the caption and image paths for a picture button. Text is a dependency property, so it can
 * take part in WPF binding; the rest are plain properties. The hover and disabled getters work out
 * their paths on each read from Image and UseSameImage through SuffixImagePath, so they follow
 * later changes to Image.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace WPF
{
    public class ImageButtonData : DependencyObject
    {
        /// <summary>
        /// Every state ending is exactly two characters. SuffixImagePath depends on this when it
        /// checks and removes the last two characters of the file name.
        /// </summary>
        const string NormalStateSuffix = "_w";
        const string HoverStateSuffix = "_b";
        const string DisabledStateSuffix = "_d";

        private string _hoverImage;
        private string _disabledImage;

        public ImageButtonData()
        {
            // Puts the image to the left of the caption unless set otherwise.
            ImageAlignment = Dock.Left;
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string Image { get; set; }

        public string HoverImage
        {
            get { return SuffixImagePath(_hoverImage, HoverStateSuffix); }
            set { _hoverImage = value; }
        }

        public string DisabledImage
        {
            get { return SuffixImagePath(_disabledImage, DisabledStateSuffix); }
            set { _disabledImage = value; }
        }

        public Dock ImageAlignment { get; set; }

        public bool UseSameImage { get; set; }

        /// <summary>
        /// The order of checks is: UseSameImage returns Image, a blank Image is returned unchanged,
        /// an explicit path wins, and only then is a path derived.
        /// </summary>
        private string SuffixImagePath(string image, string suffix)
        {
            if (UseSameImage)
            {
                return Image;
            }

            if (string.IsNullOrWhiteSpace(Image))
            {
                return Image;
            }

            if (!string.IsNullOrWhiteSpace(image))
            {
                return image;
            }

            Uri parsedUri;
            bool isResourcePath = Uri.TryCreate(Image, UriKind.Absolute, out parsedUri);
            if (!isResourcePath)
            {
                // Relative paths are turned into absolute pack URIs so that Segments can split
                // them.
                isResourcePath = Uri.TryCreate(string.Format("pack://application:,,,{0}", Image), UriKind.Absolute, out parsedUri);
            }
            if (!isResourcePath)
            {
                return Image;
            }

            var segments = parsedUri.Segments.ToList();
            string fileName = Path.GetFileNameWithoutExtension(segments.Last());
            // For example, "/Images/save_w.png" gives the segments "/", "Images/" and
            // "save_w.png". With "_b" they join to "/Images/save_b.png".
            string lastPiece = fileName.Length >= 2 ? fileName.Substring(fileName.Length - 2, 2) : fileName;
            if (new[] { NormalStateSuffix, HoverStateSuffix, DisabledStateSuffix }.Contains(lastPiece))
            {
                List<string> pathPieces = segments.Take(segments.Count - 1).ToList();
                pathPieces.Add(fileName.Substring(0, fileName.Length - 2));
                pathPieces.Add(suffix);
                string extension = Path.GetExtension(segments.Last());
                pathPieces.Add(extension);
                string result = string.Join("", pathPieces);

                return result;
            }

            // When the file name has no known ending, this returns the explicit value, which is
            // blank here.
            return image;
        }

        public override string ToString()
        {
            return Text;
        }

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(ImageButtonData), new PropertyMetadata(null));
    }
}
