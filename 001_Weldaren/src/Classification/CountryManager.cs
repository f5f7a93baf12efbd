using UnityEngine;
using Classification;

namespace Classification{
	/// <summary>
	/// Component with empty Start and Update methods.
	/// </summary>
	public class CountryManager : MonoBehaviour {


		// Use this for initialization
		void Start () {
		
		}

		// Update is called once per frame
		void Update () {
		
		}
	}
}
