using UnityEngine;

/// <summary>
/// Added to each loaded model by CharacterManager; drives Animator triggers and damage sounds.
/// </summary>
public class CharacterMotion : MonoBehaviour {

    // those are for motion
    private Animator    mAnimator;
	/// <summary>
	/// The Animator's speed at Start, used as the base for setSpeed and resetSpeed.
	/// </summary>
	private float		mSpeed;

    /// <summary>
    /// Start this instance.
    /// </summary>
    public virtual void Start() {

        Debug.Log("CharacterMotion Start");
        // pass the motion we use, acceess.
        mAnimator = GetComponent<Animator>();
		// This reads speed before the null check below, so a model without an Animator throws here
		// instead of logging.
		mSpeed = mAnimator.speed;
        // if we accessed fail.
        if (mAnimator == null) {
            Debug.Log("animator error");
        }
    }

    void Update() {

    }
	
    /// <summary>
    /// Sets the speed.
    /// </summary>
    /// <param name="speedScale">Speed scale.</param>
	public void setSpeed(float speedScale) {
		mAnimator.speed = mSpeed * speedScale;
    }

    /// <summary>
    /// Resets the speed.
    /// </summary>
    public void resetSpeed() {
          mAnimator.speed = mSpeed;
          
    }
    /// <summary>
    /// Sets the action.
    /// 
    /// passed the value from outside this class, according to execution of the motion.
    /// </summary>
    /// <param name="index">Index.</param>
    public void SetAction(int index) {
        // Order must match the indexes in CharacterManager.SetAction; a value outside 0 to 8
        // throws.
        string[] motion = { "AttackR", "AttackG", "AttackB", "Damage", "StopDamage", "Down", "Win", "Hide", "Reset" };
        mAnimator.SetTrigger(motion[index]);
    }

    /// <summary>
    /// Sets the damage.
    /// </summary>
    /// <param name="damage">Damage.</param>
    /// <param name="isSkill">If set to <c>true</c> is skill.</param>
    /// damage of enemy, dealt, value of the calculation formula, the implementation of the motion mode.
    public void SetDamage (float damage, bool isSkill) {
        // string "damage01"-"damage07" create name
        string[] motion = { "Damage01", "Damage02", "Damage03", "Damage04", "Damage05", "Damage06",
          "Damage07"};

        // 0 to  0.05
        if (0.0f <= damage && damage < 0.05f) {

          // set ON for state transition of the animator
          mAnimator.SetTrigger (motion [0]);

          // now
          mAnimator.SetTrigger ("eff" + motion [0]);

          // set se by skill or not.
          if (isSkill) {

            // SE name "CALLERO_SE_0038"
            AudioToolkitRequest.PlaySE("CALLERO_SE_0038");

          } else {
            // Normal hits use the same sound at every damage level; only skill hits change sound
            // with damage.
            AudioToolkitRequest.PlaySE("CALLERO_SE_0017");
          }

        // 0.05 to 0.1
        } else if (0.05f <= damage && damage < 0.1f) {
            mAnimator.SetTrigger(motion[1]);
            // now
            mAnimator.SetTrigger("eff" + motion[1]);

          // set se by skill or not.
          if (isSkill) {

            // SE name "CALLERO_SE_0039"
            AudioToolkitRequest.PlaySE("CALLERO_SE_0039");

          } else {
            AudioToolkitRequest.PlaySE("CALLERO_SE_0017");
          }

        // 0.1 to 0.15
        } else if (0.1f <= damage && damage < 0.15f) {
            mAnimator.SetTrigger(motion[2]);

          // now
          mAnimator.SetTrigger("eff" + motion[2]);

          // set se by skill or not.
          if (isSkill) {

            // SE name "CALLERO_SE_0040"
            AudioToolkitRequest.PlaySE("CALLERO_SE_0040");

          } else {
            AudioToolkitRequest.PlaySE("CALLERO_SE_0017");
          }
        }

        // 0.15 to 0.2
        else if (0.15f <= damage && damage < 0.2f) {
            mAnimator.SetTrigger(motion[3]);
            // now
            mAnimator.SetTrigger("eff" + motion[3]);

          // set se by skill or not.
          if (isSkill) {

            // SE name "CALLERO_SE_0041"
            AudioToolkitRequest.PlaySE("CALLERO_SE_0041");

          } else {
            AudioToolkitRequest.PlaySE("CALLERO_SE_0017");
          }

        // 0.2 to 0.25
        } else if (0.2f <= damage && damage < 0.25f) {
            mAnimator.SetTrigger(motion[4]);
            // now
            mAnimator.SetTrigger("eff" + motion[4]);

          // set se by skill or not.
          if (isSkill) {

            // SE name "CALLERO_SE_0042"
            AudioToolkitRequest.PlaySE("CALLERO_SE_0042");

          } else {
            AudioToolkitRequest.PlaySE("CALLERO_SE_0017");
          }

        // 0.25 to 0.3
        } else if (0.25f <= damage && damage < 0.3f) {
          mAnimator.SetTrigger(motion[5]);
          // now
          mAnimator.SetTrigger("eff" + motion[5]);

          // set se by skill or not.
          if (isSkill) {

            // SE name "CALLERO_SE_0043"
            AudioToolkitRequest.PlaySE("CALLERO_SE_0043");

          } else {
            AudioToolkitRequest.PlaySE("CALLERO_SE_0017");
          }

        // over 0.3
        } else if (0.3f <= damage) {
          // 0.3 and above uses the seventh motion but the same skill sound as the 0.25 band.
          // Negative damage matches no band and plays nothing.
          mAnimator.SetTrigger(motion[6]);
          // now
          mAnimator.SetTrigger("eff" + motion[6]);

          // set se by skill or not.
          if (isSkill) {

            // SE name "CALLERO_SE_0043"
            AudioToolkitRequest.PlaySE("CALLERO_SE_0043");

          } else {
            AudioToolkitRequest.PlaySE("CALLERO_SE_0017");
          }
        }
    }

}
