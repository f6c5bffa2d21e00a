/*
 * Runs a level map and its turn-based battles. Start puts the map canvas in screen-space overlay,
 * starts the map music and clears every level-finished flag. Update refreshes the turn labels,
 * recomputes which level buttons can be pressed from those flags, and wires the button clicks
 * once. A level button spawns enemy prefabs at the coordinate objects into Current_Enemies,
 * switches the canvas to world space and gives the turn to the player. Play_Enemy_Turn lets each
 * listed enemy act in sequence and then returns the turn, and Clear_Dead_Enemies prunes destroyed
 * enemies and, once none remain, restores the map view and music.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

public class GameManager : MonoBehaviour
{
    [Header("Main")]
    [SerializeField] public AudioClip War_Audio;
    [SerializeField] public AudioClip Map_Audio;
    [SerializeField] public AudioClip Boss_Audio;
    [SerializeField] public Canvas Map_Canvas;
    [SerializeField] public TMP_Text Turn_Count_Text;
    [SerializeField] public TMP_Text Turn_Text;
    /// <summary>
    /// Every level start sets this true, and it goes false only when a prune finds Current_Enemies
    /// empty.
    /// </summary>
    [SerializeField] public bool Is_In_Battle;
    /// <summary>
    /// This class only ever sets it to true: at Start, at each level start and at the end of an
    /// enemy round.
    /// </summary>
    [SerializeField] public bool Is_Player_Turn;


    [SerializeField] public int Turn_Count = 1;


    [Header("Enemies")]
    [SerializeField] Enemy Enemy_1;
    [SerializeField] Enemy Enemy_2;
    [SerializeField] Enemy Enemy_3;

    /// <summary>
    /// Destroyed enemies stay in the list as null entries until a prune runs, so Count only means
    /// live enemies right after Clear_Dead_Enemies.
    /// </summary>
    [SerializeField] public List<Enemy> Current_Enemies = new List<Enemy>();


    [Header("Enemy Locations")]
    [SerializeField] GameObject Enemy_1_Coordinates;
    [SerializeField] GameObject Enemy_2_Coordinates;
    [SerializeField] GameObject Enemy_3_Coordinates;
    [SerializeField] GameObject Enemy_4_Coordinates;


    [Header("Levels")]
    [SerializeField] Button Level_1;
    [SerializeField] Button Level_2_1;
    [SerializeField] Button Level_2_2;
    [SerializeField] Button Level_3_1;
    [SerializeField] Button Level_3_2;
    [SerializeField] Button Level_4;

    [Space]
    [SerializeField] public bool Level_1_Finished = true;
    [SerializeField] public bool Level_2_1_Finished;
    [SerializeField] public bool Level_2_2_Finished;
    [SerializeField] public bool Level_3_1_Finished;
    [SerializeField] public bool Level_3_2_Finished;
    [SerializeField] public bool Level_4_Finished;

    [Space]
    [SerializeField] bool Playing_Level_1;
    [SerializeField] bool Playing_Level_2_1;
    [SerializeField] bool Playing_Level_2_2;
    [SerializeField] bool Playing_Level_3_1;
    [SerializeField] bool Playing_Level_3_2;
    [SerializeField] bool Playing_Level_4;
    bool listeners_added;



    /// <summary>
    /// Fired once at the start of each enemy round, after Turn_Count has already been raised.
    /// </summary>
    public UnityEngine.Events.UnityEvent Turn_Pass_Event;

    private void Start()
    {
        // Starting a level switches this to world space, and an empty enemy list switches it back.
        Map_Canvas.renderMode = RenderMode.ScreenSpaceOverlay;

        GameObject.Find("(!)Music Player").GetComponent<AudioSource>().Stop();
        GameObject.Find("(!)Music Player").GetComponent<AudioSource>().clip = Map_Audio;
        GameObject.Find("(!)Music Player").GetComponent<AudioSource>().Play();

        Is_Player_Turn = true;

        Level_1_Finished = false;
        Level_2_1_Finished = false;
        Level_2_2_Finished = false;
        Level_3_1_Finished = false;
        Level_3_2_Finished = false;
        Level_4_Finished = false;
    }

    private void Update()
    {
        // Both labels are rebuilt every frame, so other code only needs to change Turn_Count and
        // Is_Player_Turn.
        Turn_Count_Text.text = "Turn " + Turn_Count.ToString();

        if (Is_Player_Turn == true)
        {
            Turn_Text.text = "Player Turn";
        }
        else
        {
            Turn_Text.text = "<color=red>Enemy Turn<color=red>";
        }



        // ENTERS LEVELS AS WELL AS SENDING WHICH AUDIO CLIP SHOULD BE PLAYED
        Open_Levels_According_to_the_Level_Finish();

        // The listeners are added once, on the first Update, guarded by the flag so repeated
        // frames do not stack duplicate handlers.
        if (!listeners_added)
        {
            listeners_added = true;
            // UnityEvent calls listeners in the order they were added. Each initializer therefore
            // runs before its music listener, and the war or boss clip replaces the map music that
            // the initializer's Clear_Dead_Enemies call starts while the list is still empty.
            Level_1.onClick.AddListener(Initlize_Level_1);
            Level_2_1.onClick.AddListener(Iniitlize_Level_2_1);
            Level_2_2.onClick.AddListener(Iniitlize_Level_2_2);
            Level_3_1.onClick.AddListener(Iniitlize_Level_3_1);
            Level_3_2.onClick.AddListener(Iniitlize_Level_3_2);
            Level_4.onClick.AddListener(Iniitlize_Level_4)   ;

            Level_1.onClick.AddListener(Open_War_Sound);
            Level_2_1.onClick.AddListener(Open_War_Sound);
            Level_2_2.onClick.AddListener(Open_War_Sound);
            Level_3_1.onClick.AddListener(Open_War_Sound);
            Level_3_2.onClick.AddListener(Open_War_Sound);
            Level_4.onClick.AddListener(Open_Boss_Sound);
        }

    }

    /// <summary>
    /// Every level start is guarded by its button still being interactable. It prunes the list,
    /// marks the level finished at once so the map locks it and unlocks the next tier, switches to
    /// world space, spawns enemies and gives the player the first turn. Level 1 spawns two Enemy_1,
    /// and level 2-1 spawns the same pair.
    /// </summary>
    public void Initlize_Level_1()
    {
        if (Level_1.interactable)
        {
            // With an empty list this call briefly ends the battle and restores the overlay; the
            // lines below undo that within the same call.
            Clear_Dead_Enemies();
            Playing_Level_1 = true;
            Level_1.interactable = false;
            Level_1_Finished = true;
            Map_Canvas.renderMode = RenderMode.WorldSpace;
            Is_In_Battle = true;

            Enemy newEnemy = Instantiate(Enemy_1, Enemy_1_Coordinates.transform.position, Quaternion.identity);
            Current_Enemies.Add(newEnemy);

            Enemy newEnemy2 = Instantiate(Enemy_1, Enemy_2_Coordinates.transform.position, Quaternion.identity);
            Current_Enemies.Add(newEnemy2);

            Give_Turn_To_Playaer();

        }
    }
    public void Iniitlize_Level_2_1()
    {
        if (Level_2_1.interactable)
        {
            Clear_Dead_Enemies();
            Playing_Level_2_1 = true;
            Level_2_1_Finished = true;
            Level_2_1.interactable = false;
            Map_Canvas.renderMode = RenderMode.WorldSpace;
            Is_In_Battle = true;

            Enemy newEnemy = Instantiate(Enemy_1, Enemy_1_Coordinates.transform.position, Quaternion.identity);
            Current_Enemies.Add(newEnemy);

            Enemy newEnemy2 = Instantiate(Enemy_1, Enemy_2_Coordinates.transform.position, Quaternion.identity);
            Current_Enemies.Add(newEnemy2);

            Give_Turn_To_Playaer();
        }

    }
    /// <summary>
    /// Level 2-2 spawns a single Enemy_2 at the first spawn point.
    /// </summary>
    public void Iniitlize_Level_2_2()
    {
        if (Level_2_2.interactable)
        {
            Clear_Dead_Enemies();
            Playing_Level_2_2 = true;
            Level_2_2_Finished = true;
            Level_2_2.interactable = false;
            Map_Canvas.renderMode = RenderMode.WorldSpace;
            Is_In_Battle = true;

            Enemy newEnemy = Instantiate(Enemy_2, Enemy_1_Coordinates.transform.position, Quaternion.identity);
            Current_Enemies.Add(newEnemy);

            Give_Turn_To_Playaer();

        }
    }
    /// <summary>
    /// Level 3-1 spawns two Enemy_2 at the first two spawn points.
    /// </summary>
    public void Iniitlize_Level_3_1()
    {
        if (Level_3_1.interactable)
        {
            Clear_Dead_Enemies();
            Level_3_1_Finished = true;
            Playing_Level_3_1 = true;
            Level_3_1.interactable = false;
            Map_Canvas.renderMode = RenderMode.WorldSpace;
            Is_In_Battle = true;

            Enemy newEnemy = Instantiate(Enemy_2, Enemy_1_Coordinates.transform.position, Quaternion.identity);
            Current_Enemies.Add(newEnemy);

            Enemy newEnemy2 = Instantiate(Enemy_2, Enemy_2_Coordinates.transform.position, Quaternion.identity);
            Current_Enemies.Add(newEnemy2);

            Give_Turn_To_Playaer();

        }

    }
    /// <summary>
    /// Level 3-2 spawns four Enemy_1, one at each spawn point.
    /// </summary>
    public void Iniitlize_Level_3_2()
    {
        if (Level_3_2.interactable)
        {
            Clear_Dead_Enemies();
            Level_3_2_Finished = true;
            Playing_Level_3_2 = true;
            Level_3_2.interactable = false;
            Map_Canvas.renderMode = RenderMode.WorldSpace;
            Is_In_Battle = true;

            Enemy newEnemy = Instantiate(Enemy_1, Enemy_1_Coordinates.transform.position, Quaternion.identity);
            Current_Enemies.Add(newEnemy);

            Enemy newEnemy2 = Instantiate(Enemy_1, Enemy_2_Coordinates.transform.position, Quaternion.identity);
            Current_Enemies.Add(newEnemy2);

            Enemy newEnemy3 = Instantiate(Enemy_1, Enemy_3_Coordinates.transform.position, Quaternion.identity);
            Current_Enemies.Add(newEnemy3);

            Enemy newEnemy4 = Instantiate(Enemy_1, Enemy_4_Coordinates.transform.position, Quaternion.identity);
            Current_Enemies.Add(newEnemy4);

            Give_Turn_To_Playaer();

        }
    }
    /// <summary>
    /// Level 4 spawns one Enemy_3 at the second spawn point and does not prune the list first, so
    /// destroyed entries from earlier battles stay in it until the next prune.
    /// </summary>
    public void Iniitlize_Level_4()
    {
        if (Level_4.interactable)
        {
            Playing_Level_4 = true;
            Level_4_Finished = true;
            Level_4.interactable = false;
            Map_Canvas.renderMode = RenderMode.WorldSpace;
            Is_In_Battle = true;

            Enemy newEnemy = Instantiate(Enemy_3, Enemy_2_Coordinates.transform.position, Quaternion.identity);
            Current_Enemies.Add(newEnemy);

            Give_Turn_To_Playaer();

        }
    }

    /// <summary>
    /// Each tier is unlocked when any level of the previous tier is finished, and then every
    /// finished level is locked again. The unlock pass must come first, or a finished 2-1 would be
    /// re-enabled. With only Level_1_Finished set, 2-1 and 2-2 open while 3-1, 3-2 and 4 stay
    /// locked. Level_1 is never enabled here, so its state comes from the scene.
    /// </summary>
    public void Open_Levels_According_to_the_Level_Finish()
    {
        if (Level_1_Finished == true)
        {
            Level_2_1.interactable = true;
            Level_2_2.interactable = true;
        }
        else
        {
            Level_2_1.interactable = false;
            Level_2_2.interactable = false;
        }

        if (Level_2_1_Finished == true || Level_2_2_Finished == true)
        {
            Level_3_1.interactable = true;
            Level_3_2.interactable = true;
        }
        else
        {
            Level_3_1.interactable = false;
            Level_3_2.interactable = false;
        }
        if (Level_3_1_Finished == true || Level_3_2_Finished == true)
        {
            Level_4.interactable = true;
        }
        else
        {
            Level_4.interactable = false;
        }

        if (Level_1_Finished == true)
        {
            Level_1.interactable = false;
        }
        if (Level_2_1_Finished == true)
        {
            Level_2_1.interactable = false;
        }
        if (Level_2_2_Finished == true)
        {
            Level_2_2.interactable = false;
        }
        if (Level_3_1_Finished == true)
        {
            Level_3_1.interactable = false;
        }
        if (Level_3_2_Finished == true)
        {
            Level_3_2.interactable = false;
        }
        if (Level_4_Finished == true)
        {
            Level_4.interactable = false;
        }
    }

    /// <summary>
    /// Starts one Enemies_Play while an enemy lives; it adds one to Turn_Count and walks the whole
    /// list.
    /// </summary>
    public void Play_Enemy_Turn()
    {
        // Pruning first means no round starts without live enemies; an empty list instead ends the
        // battle and restores the map.
        Clear_Dead_Enemies();

        if (Current_Enemies.Count > 0)
        {
            StartCoroutine(Enemies_Play());
        }

    }

    /// <summary>
    /// Each enemy acts only after a 0.5 second wait. The null check covers an enemy that is
    /// destroyed during those waits while its slot stays in the list.
    /// </summary>
    IEnumerator Enemies_Play()
    {
        Turn_Count += 1;
        Turn_Pass_Event.Invoke();

        Clear_Dead_Enemies();

        for (int i = 0; i < Current_Enemies.Count; i++)
        {
            if (i > Current_Enemies.Count + 1)
            {
                i = Current_Enemies.Count - 1;
            }

            Debug.Log("I : " + i.ToString());
            Debug.Log("Array Count : " + (Current_Enemies.Count - 1).ToString());

            yield return new WaitForSeconds(0.5f);

            if (Current_Enemies[i] != null)
            {
                Current_Enemies[i].Enemy_Plays();
            }

        }

        // With two enemies left, for example, this waits 3 seconds before the turn returns.
        yield return new WaitForSeconds(Current_Enemies.Count + 1);   // DÜSMAN SIRASI BITINCE SIRANIN OYUNCUYA GECMESININ BEKLENMESI ICIN

        Is_Player_Turn = true;
    }



    /// <summary>
    /// Unity's overloaded == reports a destroyed enemy as null. After each removal i steps back so
    /// the element that shifted into that slot is still checked: for [A, dead, B] the dead entry
    /// goes at i = 1 and B is then checked at index 1. An empty result, including a list that was
    /// already empty, ends the battle and restarts the map music.
    /// </summary>
    public void Clear_Dead_Enemies()
    {
        for (int i = 0; i < Current_Enemies.Count; i++)
        {
            if (Current_Enemies[i] == null)
            {
                Current_Enemies.Remove(Current_Enemies[i]);
                i--;
            }
        }

        if (Current_Enemies.Count == 0)
        {
            Is_In_Battle = false;
            Map_Canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            Open_Map_Sound();
        }
    }
    /// <summary>
    /// Does the same pruning and battle-end check as Clear_Dead_Enemies, but three seconds later;
    /// as an iterator it does nothing unless started with StartCoroutine.
    /// </summary>
    public IEnumerator Delayed_Clear_Dead_Enemies()
    {
        yield return new WaitForSeconds(3);

        for (int i = 0; i < Current_Enemies.Count; i++)
        {
            if (Current_Enemies[i] == null)
            {
                Current_Enemies.Remove(Current_Enemies[i]);
                i--;
            }
        }

        if (Current_Enemies.Count == 0)
        {
            Is_In_Battle = false;
            Map_Canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            Open_Map_Sound();
        }
    }


    /// <summary>
    /// Each music method finds the player object by name on every call, stops it, swaps in its clip
    /// and plays from the start. If no such object exists, Find returns null and the call throws.
    /// </summary>
    public void Open_Map_Sound()
    {
        GameObject.Find("(!)Music Player").GetComponent<AudioSource>().Stop();
        GameObject.Find("(!)Music Player").GetComponent<AudioSource>().clip = Map_Audio;
        GameObject.Find("(!)Music Player").GetComponent<AudioSource>().Play();
    }
    public void Open_War_Sound()
    {
        GameObject.Find("(!)Music Player").GetComponent<AudioSource>().Stop();
        GameObject.Find("(!)Music Player").GetComponent<AudioSource>().clip = War_Audio;
        GameObject.Find("(!)Music Player").GetComponent<AudioSource>().Play();
    }
    public void Open_Boss_Sound()
    {
        GameObject.Find("(!)Music Player").GetComponent<AudioSource>().Stop();
        GameObject.Find("(!)Music Player").GetComponent<AudioSource>().clip = Boss_Audio;
        GameObject.Find("(!)Music Player").GetComponent<AudioSource>().Play();
    }


    /// <summary>
    /// Leaves a newly started level in battle on the player's turn.
    /// </summary>
    public void Give_Turn_To_Playaer()
    {
        Is_In_Battle = true;
        Is_Player_Turn = true;
    }

}
