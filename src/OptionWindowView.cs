/*
 * Holds inspector-assigned references to the options window's animator, texts and buttons, plus
 * animation state names, for the controller to wire and play.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// オプション画面View(参照を保持して分かりやすく)
/// </summary>
public class OptionWindowView : MonoBehaviour
{
    public Animator animator;
    public Text titleText;
    public Text helpText;
    public Text changeNameText;
    public Button helpBtn;
    public Button changeNameBtn;
    public Button policyBtn;
    public Button succeedConfigurationBtn;
    public Button succeedBtn;
    public Button closeBtn;
    public string openWindowName;
    public string closeWindowName;
}
