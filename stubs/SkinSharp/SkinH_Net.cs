// Stand-in for the window-skin engine SkinSharp (SkinH_Net), which no registry here serves.
// A renderer is not rebuilt: AttachRes takes the skin and draws nothing, so the program runs
// with the plain Windows Forms look.
namespace SkinSharp
{
    public class SkinH_Net
    {
        public int AttachRes(byte[] skinData, uint size, string password, int hue, int saturation, int brightness)
        {
            return 0;
        }
    }
}
