/*
 * Holds the help window's animator, toggle group, close button and open/close name strings, with
 * no behavior of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpWindowView : MonoBehaviour
{
    public Animator     animator;
    public ToggleGroup  tglGroup;
    public Button       closeBtn;
    public string       openHelpWindowName;
    public string       closeHelpWindowName;
}
