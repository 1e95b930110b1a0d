// Stand-in for UISlider (NGUI 3.0.x): a progress bar the player can drag; only the value (from UIProgressBar) is used.
public class UISlider : UIProgressBar
{
}
