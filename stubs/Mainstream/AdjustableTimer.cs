// Stand-in for the vendor's Saitek.Branding.Mainstream.AdjustableTimer: a timer value to adjust.
using Pr0fileEditorForms;

namespace Saitek.Branding.Mainstream
{
    public class AdjustableTimer : ValueSlider
    {
        public AdjustableTimer() : base(byte.MaxValue) { }

        /// <summary>
        /// The Localize key of the title.
        /// </summary>
        public string LocalizeTitle { get; set; }

        public void ApplyLocalizationStrings()
        {
            Title = Localize.ResourceManager.GetString(LocalizeTitle);
        }
    }
}
