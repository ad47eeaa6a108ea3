using UnityEngine;

public class HintTag : MonoBehaviour
{
    private UILabel uiL;

    void Start()
    {
        // Requires a UILabel on the same object; without one the next line throws.
        uiL = this.GetComponent<UILabel>();
        uiL.text = string.Empty;
    }
}
