using UnityEngine;

/// <summary>
/// Progress bar.
/// </summary>
public class ProgressBar : MonoBehaviour {

    /// <summary>
    /// The m label.
    /// </summary>
    // Label of HP represented by a number
    protected UILabel   mLabel;

    /// <summary>
    /// The m slider.
    /// </summary>
    // slider of HP represented by the size
    protected UISlider mSlider;
	
    /// <summary>
    /// Start this instance.
    /// </summary>
    /// Called first and [start] method to give the initial terms. 
    /// This standalone class classes .DLL that you want to use in the need for the external code (UISlider), but run time.
    public virtual void Start() {
        // because had to UISlider in terms of accessing as a typecast.
        mSlider = this.gameObject.GetComponent("UISlider") as UISlider;

        if (mSlider == null) {
            // Without a slider the gauge is not set to full, and updateGauge will throw.
            Debug.Log("UISlider Error!!");
            return;
        }

        // Gauges start full.
        mSlider.value = 1.0f;
    }

    void Update() {

    }
	
    /// <summary>
    /// Updates the gauge.
    /// </summary>
    /// <param name="hp">Hp.</param>
    /// <param name="maxHp">Max hp.</param>
    /// This function is used to operate the gauge at the required time in real time, indicating mainly the value on the gauge.
    public void updateGauge(int hp, int maxHp) {
        // gauge (hp / maxHP)  * the size of the back
        mSlider.value = (float)hp / (float)maxHp;
        // adjusting sign
        mLabel.text = hp.ToString();
    }
}
