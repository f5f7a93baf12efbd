// Stands in for NGUI's UIScrollBar (NGUI, the UI library the game was built with, is not here).
// A slider that shows how far a scroll view is scrolled (value 0 to 1), faded by its alpha.
public class UIScrollBar : UISlider
{
}
