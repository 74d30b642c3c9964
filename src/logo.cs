using UnityEngine;
using UnityEngine.SceneManagement;

public class logo : MonoBehaviour
{
    public Animator a;
    public LevelsData gamedata;

    // Start is called before the first frame update
    void Start()
    {
        gamedata.LoadData();
        // Enabled only after LoadData, so the intro starts with progress loaded.
        a.enabled = true;
    }

    public void load()
    {
        SceneManager.LoadScene("Menu");
    }
}
