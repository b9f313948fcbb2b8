/*
 * Builds one template list entry. The constructor loads a template file as XML, takes the entry's
 * name from the file name and resolves the PreviewBmpFile attribute against
 * SysConfig.DataRootPath. It then makes a 100-pixel-high thumbnail through ThumbnailImage, or uses
 * a blank 100×100 bitmap when the image file is missing. CreateBlankItem builds the same
 * blank-image entry without reading any file.
 */
using Zenmetra.Utility;
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Xml;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 模板列表项
    /// </summary>
    public class TemplateListItem
    {
        private string templateName;

        private string imageFile;

        private string templateFile;

        private Image templateImage;

        /// <summary>
        /// Leaves every field null; CreateBlankItem fills them in afterwards.
        /// </summary>
        public TemplateListItem()
        {

            
        }

        /// <summary>
        /// When isDz is set and the XML names no preview, a default preview path is used.
        /// XmlDocument.Load throws if the file is missing or is not well-formed XML.
        /// </summary>
        public TemplateListItem(string templateFile, bool isDz = false)
        {

            TemplateFile = templateFile;

            XmlDocument doc = new XmlDocument();

            doc.Load(templateFile);

            // The name comes from the path, not from the XML: a/b/Plate.xml gives Plate.
            TemplateName = Path.GetFileNameWithoutExtension(templateFile);

            ImageFile = XmlHelper.GetString(doc.DocumentElement.Attributes["PreviewBmpFile"]);

            if (isDz && string.IsNullOrEmpty(ImageFile))
            {

                ImageFile = "PreviewBmpFlag/6孔.png";
            }

            // Removes every occurrence of PreviewBmpFlag so the remainder can be re-rooted under
            // the data root.
            string filePath = ImageFile.Replace("PreviewBmpFlag", "");

            if (filePath.StartsWith(""))
            {

                // Drops the first character: "PreviewBmpFlag/6孔.png" becomes "/6孔.png" and then
                // "6孔.png", so Path.Combine does not treat it as a rooted path.
                filePath = filePath.Substring(1);
            }

            filePath = Path.Combine(SysConfig.DataRootPath, filePath);

            // ImageFile is overwritten with the resolved full path, so afterwards it no longer
            // holds the XML attribute value.
            ImageFile = filePath;

            if (!(File.Exists(filePath)))
            {

                // A blank 100×100 bitmap is used and the constructor returns early, leaving
                // ImageFile as the resolved path.
                TemplateImage = new Bitmap(100, 100);

                return;
            }

            Image bmp = new Bitmap(filePath);

            int ThumbnailImageHeight = 100;

            // Keeps the aspect ratio at a fixed height of 100 using integer division: a 640×480
            // image gives 640*100/480 = 133.
            int ThumbnailImageWidth = bmp.Width * ThumbnailImageHeight / bmp.Height;

            ThumbnailImage thumbnailImage = new ThumbnailImage();

            TemplateImage = thumbnailImage.ResizePic(bmp, ThumbnailImageWidth, ThumbnailImageHeight);
        }

        private static string GetNodeValue(object p)
        {

            string result = p != null ? ((XmlNode)p).Value : "";

            return result;
        }

        /// <summary>
        /// 模板名称
        /// </summary>
        public string TemplateName
        {

            get
            {

                string result = templateName;

                return result;
            }

            set
            {

                templateName = value;
            }
        }
        /// <summary>
        /// 模板图像的文件路径
        /// </summary>
        public string ImageFile
        {

            get
            {

                string result = imageFile;

                return result;
            }

            set
            {

                imageFile = value;
            }
        }

        /// <summary>
        /// 模板文件路径
        /// </summary>
        public string TemplateFile
        {

            get
            {

                string result = templateFile;

                return result;
            }

            set
            {

                templateFile = value;
            }
        }

        /// <summary>
        /// 模板缩略图
        /// </summary>
        public Image TemplateImage
        {

            get
            {

                Image result = templateImage;

                return result;
            }

            set
            {

                templateImage = value;
            }
        }

        /// <summary>
        /// For a name with no template file, TemplateFile stays null, ImageFile is empty and the
        /// thumbnail is a blank 100×100 bitmap.
        /// </summary>
        public static TemplateListItem CreateBlankItem(string templateName)
        {

            TemplateListItem _item = new TemplateListItem();

            _item.ImageFile = "";

            _item.TemplateImage = new Bitmap(100, 100);

            _item.TemplateName = templateName;

            return _item;
        }
    }
}
