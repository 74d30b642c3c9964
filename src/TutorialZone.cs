/*
 * Sets the tutorial text for the selected level, in Russian when the system language is Russian
 * and in English otherwise. SwitchI toggles the tutorial page. Opening shows the page, and closing
 * plays the animator's Close trigger and hides the page once the clip has run. For Level1 to
 * Level3 the Player component is disabled while the page is open. The two info modes leave the
 * Player component enabled and open their page as soon as the component is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialZone : MonoBehaviour {
    public enum Level { Level1 = 0, Level2 = 1, Level3 = 2, SkipInfo = 3, ChangeDifficulty = 4 };
    public GameObject TutorailPage;
    Animator a;
    public Text t;
    public Image SkipIm;
    public Level TutorialForLevel;
    public Font ru;

    /// <summary>
    /// This flag tracks whether the page should be open, and each SwitchI call inverts it.
    /// </summary>
    public bool instructions;
    private void OnEnable()
    {
        // This Animator is cached for CloseTut.
        a = TutorailPage.GetComponent<Animator>();
        if(Application.systemLanguage == SystemLanguage.Russian)
        {
            t.font = ru;
        }
        // && binds tighter than ||, so both halves need ChangeDifficulty. For example, with
        // EnemySpeed 3 or fails 7 the mode becomes SkipInfo. The field is overwritten, so later
        // enables stay in SkipInfo.
        if (TutorialForLevel == Level.ChangeDifficulty && Menu.EnemySpeed < 4 || (TutorialForLevel == Level.ChangeDifficulty && GameManager.fails>6))
        {
            TutorialForLevel = Level.SkipInfo;
            SkipIm.enabled = true;
        }
        // The level branches only set the text, and the page stays as it is until SwitchI is
        // called.
        if( TutorialForLevel == Level.Level2 )
        {
            if (Application.systemLanguage == SystemLanguage.Russian)
            {
                t.text = "Темные души - Ваши враги. \nОни будут преследовать Вас, пока находятся на свету.";
            }
            else
            {
                t.text = "Dark souls - are Your enemies.\nThey will chase You when see.";
            }
        }
        else if (TutorialForLevel == Level.Level1)
        {
            if (Application.systemLanguage == SystemLanguage.Russian)
            {
                t.text = "Нажмите в место, куда хотите переместиться.";

            }
            else
            {
                t.text = "Touch in place,\nwhere You want to move.";
            }
        }
        else if (TutorialForLevel == Level.Level3)
        {
            if (Application.systemLanguage == SystemLanguage.Russian)
            {
                t.text = "Темные души быстрее Вас.\nВам нужно прятаться от них за укрытиями.";

            }
            else
            {
                t.text = "Dark souls are faster then You.\nYou need to hide from them behind obstacles.";
            }
        }
        else if (TutorialForLevel == Level.ChangeDifficulty)
        {
            if (Application.systemLanguage == SystemLanguage.Russian)
            {
                t.text = "Вы можете изменить сложность\nв настройках.";

            }
            else
            {
                t.text = "You can change difficulty\nin settings.";
            }
            // With instructions false, as it is by default, this toggle opens the page
            // immediately.
            SwitchI();
        }
        else if (TutorialForLevel == Level.SkipInfo)
        {
            if (Application.systemLanguage == SystemLanguage.Russian)
            {
                t.text = "Вы можете пропустить уровень,\nнажав кнопку\n";
            }
            else
            {
                t.text = "You can skip level,\npressing button\n";
            }
            SwitchI();
        }
    }
    public void SwitchI()
    {
        // Calls alternate between open and close, so two calls in a row cancel out.
        instructions = !instructions;
        if (instructions)
        {
            if(TutorialForLevel != Level.SkipInfo && TutorialForLevel != Level.ChangeDifficulty)
            {
                GameObject.FindGameObjectWithTag("Player").GetComponent<Player>().enabled = false;
            }
            TutorailPage.SetActive(true);
        }
        else
        {
            // If the page is already hidden, only the flag changes.
            if( TutorailPage.activeInHierarchy )
            {
                StartCoroutine(CloseTut());
            }
        }
    }
    IEnumerator CloseTut()
    {
        a.SetTrigger("Close");
        // Waits a frame for the animator to take the trigger, then for the length of the Close
        // clip playing on layer 0.
        yield return null;
        AnimatorClipInfo[] c = a.GetCurrentAnimatorClipInfo(0);
        yield return new WaitForSeconds(c[0].clip.length);
        // The page is hidden only after the Close clip's length has elapsed.
        TutorailPage.SetActive(false);
        if (TutorialForLevel != Level.SkipInfo && TutorialForLevel != Level.ChangeDifficulty)
        {
            // This re-enables the Player component that SwitchI disabled for the level modes.
            GameObject.FindGameObjectWithTag("Player").GetComponent<Player>().enabled = true;
        }
    }
}
