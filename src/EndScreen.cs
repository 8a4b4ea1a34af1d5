using UnityEngine;
using System.Collections.Generic;

public class EndScreen : MonoBehaviour
{
    public GameObject textPrefab;
    List<TextMesh> all = new List<TextMesh>();
    public float fadeDelay=0.5f;
    public int levelIndex;
    void OnEnable()
    {
        AddText("Score: " + Mathf.Floor(NoteController.score * 100f) + "%");
        float s = Save.GetTopHighscore(levelIndex);
        // Read before AddHighscore below, so this compares against the previous best; a tie still
        // shows the old highscore.
        if (s >= NoteController.score)
        {
            AddText("Highscore: " + Mathf.Floor(s * 100f) + "% - " + Save.GetTopHighscoreName(levelIndex));
        }
        else
        {
            AddText("New highscore!");
        }
        Save.AddHighscore(NoteController.score, "NUL", levelIndex);
        Save.i.notesPressed += FindObjectOfType<NoteController>().hitBeats;
        Save.i.walks[levelIndex]++;
        Save.SaveGame();

        // Staggered fade-in: with fadeDelay 0.5 and two lines, they start at 0s and 0.5s.
        // FadeAlpha.FadeIn and FadeOut are private and called by name through Invoke, so renaming
        // them breaks this silently.
        for (int i = 0; i < all.Count; i++)
        {
            all[i].GetComponent<FadeAlpha>().Invoke("FadeIn", fadeDelay * i);
        }

        Messenger.AddListener("all", FadeAndExit);
    }

    void OnDestroy()
    {
        Messenger.RemoveListener("all", FadeAndExit);
    }

    void FadeAndExit()
    {
        for (int i = 0; i < all.Count; i++)
        {
            all[i].GetComponent<FadeAlpha>().Invoke("FadeOut", fadeDelay * i);
        }
        // One fadeDelay a line plus one second: two lines at 0.5 give 2s.
        Invoke("ReturnToMenu", all.Count * fadeDelay + 1f);
    }

    void ReturnToMenu()
    {
        Application.LoadLevel(0);
    }

    void AddText(string text)
    {
        GameObject go = Instantiate(textPrefab);
        go.transform.parent = transform;

        TextMesh tx = go.GetComponent<TextMesh>();
        tx.text = text;
        Color c = tx.color;
        // Texts start invisible until FadeIn runs.
        c.a = 0;
        tx.color = c;

        all.Add(tx);
    }
}
