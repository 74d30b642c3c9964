// Stand-in for the EasyTween UI plug-in: the popup it sits on is opened when closed and closed
// when open, without the tween.
using UnityEngine;

public class EasyTween : MonoBehaviour
{
    public void OpenCloseObjectAnimation()
    {
        gameObject.SetActive(!gameObject.activeSelf);
    }
}
