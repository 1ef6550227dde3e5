// Stand-in for the vendor's Saitek.Branding.Mainstream.PrecisionAim: the precision to adjust.
namespace Saitek.Branding.Mainstream
{
    public class PrecisionAim : ValueSlider
    {
        public PrecisionAim() : base(100) { }

        public void ApplyLocalizationStrings()
        {
            Title = "Precision aim";
        }
    }
}
