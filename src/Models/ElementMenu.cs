/*
 * Menu entries whose Title and Icon are worked out from the concrete class name unless a subclass
 * overrides them. MojeKonto fixes both values, GenericElementMenu stores values set from outside,
 * and IconSource loads whatever Icon returns as a file image.
 */
using System;
using Xamarin.Forms;

namespace CyreTo.MobileApp.mEBOK.Models
{
    public class ElementMenu
    {
        public virtual string Name
        {
            get { return this.GetType().Name; }
        }

        public virtual string Title
        {
            get
            {
                var name = this.GetType().Name;
                // Drops the last 10 characters of the runtime type name, so a 14-character name
                // yields its first 4. A type name shorter than 10 characters makes Substring
                // throw.
                return name.Substring(0, name.Length - 10);
            }
            // Assignments are ignored, so the value always comes from the type name.
            set { }
        }

        public virtual int Count { get; set; }

        public virtual bool Selected { get; set; }

        public virtual string Icon
        {
            // TrimEnd removes every trailing 's', not just one, so a Title of "Files" gives
            // "file.png".
            get { return Title.ToLower().TrimEnd('s') + ".png"; }
            set { }
        }

        public ImageSource IconSource
        {
            get { return ImageSource.FromFile(Icon); }
        }
    }

    public class MojeKonto : ElementMenu
    {
        public override string Title
        {
            get { return "Moje konto"; }
        }
        public override string Icon
        {
            get { return "import"; }
        }
    }

    public class GenericElementMenu : ElementMenu
    {
        /// <summary>
        /// Auto-properties replace the base's ignored setters, so assigned values are kept and
        /// returned.
        /// </summary>
        public override string Title { get; set; }
        public override string Icon { get; set; }
    }
}
