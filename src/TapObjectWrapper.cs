/*
 * Holds the instantiated login UI object, so it can be shown again without being loaded a second
 * time.
 */
using UnityEngine;


namespace AlmeRel.Unity
{
    public class TapObjectWrapper
    {
        public GameObject tapUI;

        public TapObjectWrapper()
        {

        }

        public TapObjectWrapper(GameObject tapUI)
        {
            this.tapUI = tapUI;
        }

        public void EnableUIObject()
        {
            tapUI.SetActive(true);
        }
    }
}
