/*
 * Writes to its UILabel each frame whether the named streamed scene can be loaded, followed by
 * either its stream percentage or a fully-streamed note, e.g. a loadable scene at 0.5 progress
 * reads "Ready 50".
 */
using UnityEngine;

public class StreamUpdate : MonoBehaviour
{
		public float percentageLoaded;
		public string scene;
		private UILabel guiText;

		void Awake ()
		{
				guiText = GetComponent<UILabel>();
		}

		void Update ()
		{
				bool levelReady = Application.CanStreamedLevelBeLoaded (scene);
				string ready = "";
				if (levelReady) {
						ready = "Ready ";
				} else {
						ready = "Waiting ";
				}
				if (Application.GetStreamProgressForLevel (scene) == 1) {
						ready += "..Fully streamed!";
				} else {
						percentageLoaded = (Application.GetStreamProgressForLevel (scene) * 100);
						ready += percentageLoaded.ToString ();
				}
		
				guiText.text = ready;
		}
}
