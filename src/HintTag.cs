/*
 * Clears the attached UILabel's text when the object starts.
 */
using UnityEngine;

public class HintTag : MonoBehaviour
{
    private UILabel m_label;

    void Start()
    {
        m_label = this.GetComponent<UILabel>();
        m_label.text = string.Empty;
    }
}
