// Stands in for NGUI's UISlider (NGUI, the UI library the game was built with, is not here).
// A progress bar that a finger can move: a value from 0 to 1.
public class UISlider : UIProgressBar
{
}
