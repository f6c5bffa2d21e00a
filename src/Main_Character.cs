/*
 * Holds the player's stats and carries out the player's battle actions against the game manager's
 * Current_Enemies list. Button clicks, wired on the first Update, run Basic_Attack, Defend or a
 * skill; each acts only while the game manager reports the player's turn in battle, spends its
 * cost, clears Is_Player_Turn and hands control to Play_Enemy_Turn. The game manager's
 * Turn_Pass_Event, subscribed in Start and removed in OnDestroy, applies regeneration. Every frame
 * Update redraws the stats panel, ends the Defend armour bonus after its turns and grants one-time
 * bonuses as level-finished flags turn true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System;
public class Main_Character : MonoBehaviour,IDamageable
{
    [Header("Main")]
    [SerializeField] public GameObject text_prefab;
    /// <summary>
    /// Not looked up in code, so it must be assigned in the Inspector before Start subscribes to
    /// its event.
    /// </summary>
    [SerializeField] private GameManager gameManager;
    public AudioClip Attack_Audio_Effect;
    public AudioClip Taking_Damage_Audio_Effect;
    public AudioClip Defending_Auidio_Effect;
    public AudioClip Skill_1_Auidio_Effect;
    public AudioClip Skill_2_Auidio_Effect;
    public AudioClip Skill_3_Auidio_Effect;
    public AudioClip Skill_4_Auidio_Effect;

    [Header("Main Character Stats")]
    [SerializeField] public int Max_HP = 200;
    [SerializeField] public int Current_HP = 200;
    [SerializeField] public int HP_Regen = 10;
    [SerializeField] public int Max_Stamina = 100;
    [SerializeField] public int Current_Stamina = 100;
    [SerializeField] public int Stamina_Regen = 5;
    [SerializeField] public int Max_Mana = 5;
    [SerializeField] public int Current_Mana = 5;
    [SerializeField] public int Mana_Regen = 1;
    [SerializeField] public int Armour = 5;
    [SerializeField] public int Basic_Attack_Damage = 30;
    [SerializeField] public float Hit_Chanse = 80;
    [SerializeField] public float Crit_Multiplier = 150;
    [SerializeField] public float Crit_Chanse = 10;
    [SerializeField] public float Spell_Mastery = 100;
    [Space]
    [Header("UI - Character Stats")]

    [Header("UI - Skills Panel")]
    [SerializeField] public Button Basic_Attack_Button;
    [SerializeField] public Button Basic_Defend_Button;
    [Space]
    [SerializeField] public GameObject Skill_1_SLOT;
    [SerializeField] public GameObject Skill_2_SLOT;
    [SerializeField] public GameObject Skill_3_SLOT;
    [SerializeField] public GameObject Skill_4_SLOT;
    [Space]
    [SerializeField] public Button Skill_1_Button;
    [SerializeField] public Button Skill_2_Button;
    [SerializeField] public Button Skill_3_Button;
    [SerializeField] public Button Skill_4_Button;


    [Space]
    [SerializeField] public bool Skill_1_Avaliable;
    [SerializeField] public bool Skill_2_Avaliable;
    [SerializeField] public bool Skill_3_Avaliable;
    [SerializeField] public bool Skill_4_Avaliable;

    [NonSerialized] float Hit_Chanse_Calculation_Random;
    /// <summary>
    /// Defend state: whether the +50 armour bonus is active and the Turn_Count when it began, read
    /// by Update to end it.
    /// </summary>
    bool is_Defence_used;
    int defended_turn;
    /// <summary>
    /// Each flag makes the matching level bonus in Update apply once, although the level flag stays
    /// true on every later frame.
    /// </summary>
    bool first_given;
    bool secound_given;
    bool third_given;
    bool fourth_given;
    bool listeners_added;
    void Start()
    {
        // Slots are only ever switched on later, by
        // Open_Skill_Slots_According_to_the_Avaliability, so these states hold until an
        // availability flag turns true.
        Skill_1_SLOT.SetActive(true);
        Skill_2_SLOT.SetActive(false);
        Skill_3_SLOT.SetActive(false);
        Skill_4_SLOT.SetActive(false);
        gameManager.Turn_Pass_Event.AddListener(Update_On_Turn_Pass);
    }

    void OnDestroy()
    {
        // Removes the subscription so the event no longer calls into this component once it is
        // destroyed, for example by a killing blow.
        gameManager.Turn_Pass_Event.RemoveListener(Update_On_Turn_Pass);
    }

    public void Basic_Attack() {
        gameManager.Clear_Dead_Enemies();
        if (gameManager.Is_Player_Turn && gameManager.Is_In_Battle)
        {
            // With no enemies the click does nothing more, and the turn stays with the player.
            if (gameManager.Current_Enemies.Count == 0)
            {
                gameManager.Clear_Dead_Enemies();
            }
            else {
                GetComponent<Animator>().SetTrigger("Attacking");
                StartCoroutine(Play_Attack_Sound());
                gameManager.Is_Player_Turn = false;
                // Random.Range(1, 100) with int arguments gives 1 to 99, so at the default 80
                // rolls 1 to 79 hit; once level bonuses raise Hit_Chanse to 100, every roll hits.
                Hit_Chanse_Calculation_Random = UnityEngine.Random.Range(1, 100);
                if (Hit_Chanse_Calculation_Random < Hit_Chanse)
                {
                    // The int overload excludes the maximum, so the index runs from 0 to Count - 1
                    // and each current enemy is equally likely.
                    int Target_Enemy = UnityEngine.Random.Range(0, gameManager.Current_Enemies.Count);
                    gameManager.Clear_Dead_Enemies();
                    Debug.Log("Basic Attack -> Randomized Enemy: " + Target_Enemy + " | Total Enemy: " + gameManager.Current_Enemies.Count);
                    gameManager.Current_Enemies[Target_Enemy].Rechieve_Damage(Basic_Attack_Damage);
                    StartCoroutine(Clear_the_Battlefield());
                }
                else
                {
                    Debug.Log("Miss !");
                }
                // Called on a hit and on a miss alike, so a missed attack still passes the turn.
                gameManager.Play_Enemy_Turn();
            }
        }
    }

    public void Defend() {
        gameManager.Clear_Dead_Enemies();
        if (gameManager.Is_Player_Turn && gameManager.Is_In_Battle)
        {
            gameManager.Is_Player_Turn = false;
            // The +50 lasts until Update sees Turn_Count pass defended_turn + 2, and Update keeps
            // the Defend button disabled over that span.
            Armour += 50;
            GetComponent<Animator>().SetTrigger("Defending");
            StartCoroutine(Play_Defend_Sound());
            is_Defence_used = true;
            defended_turn = gameManager.Turn_Count;
            StartCoroutine(Clear_the_Battlefield());
            gameManager.Play_Enemy_Turn();
        }
    }
    public void Skill_1()
    {
        gameManager.Clear_Dead_Enemies();
        // The test is strict: 46 stamina or more is needed, though the cost is 45.
        if (gameManager.Is_Player_Turn && gameManager.Is_In_Battle && Current_Stamina > 45)
        {
            gameManager.Is_Player_Turn = false;
            GetComponent<Animator>().SetTrigger("Skill 1");
            Current_Stamina -= 45;
            gameManager.Clear_Dead_Enemies();
            StartCoroutine(Play_Skill_1_Sound());
            // No hit roll: every listed enemy takes twice Basic_Attack_Damage, 60 at the default
            // 30, and a survivor then regains its HP_Regen.
            for (int i = 0; i < gameManager.Current_Enemies.Count; i++)
            {
                gameManager.Current_Enemies[i].Rechieve_Damage(Basic_Attack_Damage *2);
            }
            StartCoroutine(Clear_the_Battlefield());
            gameManager.Play_Enemy_Turn();
        }


    }
    public void Skill_2()
    {
        gameManager.Clear_Dead_Enemies();
        // Needs at least 3 mana to spend 2; the heal goes through Rechieve_HP, so 30 at 190 of 200
        // HP adds only 10.
        if (gameManager.Is_Player_Turn && gameManager.Is_In_Battle && Current_Mana > 2)
        {
            StartCoroutine(Play_Skill_2_Sound());
            Current_Mana -= 2;
            gameManager.Is_Player_Turn = false;
            GetComponent<Animator>().SetTrigger("Skill 2");
            Rechieve_HP(30);
            gameManager.Play_Enemy_Turn();

        }
    }
    public void Skill_3()
    {
        gameManager.Clear_Dead_Enemies();
        // Needs at least 4 mana to spend 3; no code in this class lowers Crit_Chanse again, so
        // each cast adds another 10, 10 to 20 on the first.
        if (gameManager.Is_Player_Turn && gameManager.Is_In_Battle && Current_Mana > 3)
        {
            StartCoroutine(Play_Skill_3_Sound());
            Current_Mana -= 3;
            gameManager.Is_Player_Turn = false;
            GetComponent<Animator>().SetTrigger("Skill 3");
            Crit_Chanse += 10;
            gameManager.Play_Enemy_Turn();

        }
    }
    public void Skill_4()
    {
        gameManager.Clear_Dead_Enemies();
        // Needs at least 81 stamina to spend 80; from the 20 left after a full-bar cast, thirteen
        // turns of regen at 5 bring it back to 85.
        if (gameManager.Is_Player_Turn && gameManager.Is_In_Battle && Current_Stamina > 80)
        {
            StartCoroutine(Play_Skill_4_Sound());
            gameManager.Is_Player_Turn = false;
            GetComponent<Animator>().SetTrigger("Skill 4");
            Current_Stamina -= 80;

            // Every listed enemy takes triple damage, 90 at the default 30, with no hit roll.
            for (int i = 0; i < gameManager.Current_Enemies.Count; i++)
            {
                gameManager.Current_Enemies[i].Rechieve_Damage(Basic_Attack_Damage * 3);
            }

            // Raised after the hits, so the +20 first applies to the next attack; nothing in this
            // class removes it, so each cast stacks.
            Basic_Attack_Damage += 20;

            gameManager.Play_Enemy_Turn();

        }
    }

    public void Rechieve_HP(int amount) {
        Current_HP += amount;
        if (Current_HP >= Max_HP)
        {
            Current_HP = Max_HP;
        }
    }
    public void Rechieve_MANA(int amount)
    {
        Current_Mana += amount;
        if (Current_Mana >= Max_Mana)
        {
            Current_Mana = Max_Mana;
        }
    }
    public void Rechieve_STAMINA(int amount)
    {
        Current_Stamina += amount;
        if (Current_Stamina >= Max_Stamina)
        {
            Current_Stamina = Max_Stamina;
        }
    }

    /// <summary>
    /// The 2.1 second wait comes after a killed Enemy has removed its component (one second) and
    /// before its GameObject is destroyed (three seconds).
    /// </summary>
    IEnumerator Clear_the_Battlefield() {
        yield return new WaitForSeconds(2.1f);
        gameManager.Clear_Dead_Enemies();
    }

    /// <summary>
    /// Each sound waits one second, then finds the shared "(!)Effect Player" AudioSource by name at
    /// play time, so that object must exist with an AudioSource.
    /// </summary>
    IEnumerator Play_Attack_Sound() {

        yield return new WaitForSeconds(1f);
        GameObject.Find("(!)Effect Player").GetComponent<AudioSource>().PlayOneShot(Attack_Audio_Effect);
    }
    IEnumerator Play_Defend_Sound()
    {

        yield return new WaitForSeconds(1f);
        GameObject.Find("(!)Effect Player").GetComponent<AudioSource>().PlayOneShot(Defending_Auidio_Effect);
    }
    IEnumerator Play_Skill_1_Sound()
    {
        yield return new WaitForSeconds(1f);
        GameObject.Find("(!)Effect Player").GetComponent<AudioSource>().PlayOneShot(Skill_1_Auidio_Effect);
    }
    IEnumerator Play_Skill_2_Sound()
    {
        yield return new WaitForSeconds(1f);
        GameObject.Find("(!)Effect Player").GetComponent<AudioSource>().PlayOneShot(Skill_2_Auidio_Effect);
    }
    IEnumerator Play_Skill_3_Sound()
    {
        yield return new WaitForSeconds(1f);
        GameObject.Find("(!)Effect Player").GetComponent<AudioSource>().PlayOneShot(Skill_3_Auidio_Effect);
    }
    IEnumerator Play_Skill_4_Sound()
    {
        yield return new WaitForSeconds(1f);
        GameObject.Find("(!)Effect Player").GetComponent<AudioSource>().PlayOneShot(Skill_4_Auidio_Effect);
    }

    void Update()
    {
        Update_Character_Stats();

        // Wiring happens once, on the first frame; without the flag the listeners would be added
        // every frame and a single click would run the action many times over.
        if (!listeners_added)
        {
            listeners_added = true;
            Basic_Attack_Button.onClick.AddListener(Basic_Attack);
            Basic_Defend_Button.onClick.AddListener(Defend);
            Skill_1_Button.onClick.AddListener(Skill_1);
            Skill_2_Button.onClick.AddListener(Skill_2);
            Skill_3_Button.onClick.AddListener(Skill_3);
            Skill_4_Button.onClick.AddListener(Skill_4);
        }

        if (is_Defence_used)
            {
                Basic_Defend_Button.interactable = false;

            // Example: Defend on turn 4 restores armour and the button once Turn_Count reaches 7.
            if (gameManager.Turn_Count > defended_turn + 2)
            {
                is_Defence_used = false;
                Armour -= 50;
                Basic_Defend_Button.interactable = true;
            }
        }

        //Skills

        if (gameManager.Level_2_1_Finished && first_given == false) {
            first_given = true;
            Skill_2_Avaliable = true;
            HP_Regen += 2;
            Hit_Chanse += 5;
            Basic_Attack_Damage += 5;
        }
        if (gameManager.Level_2_2_Finished && secound_given == false)
        {
            secound_given = true;
            Skill_3_Avaliable = true;
            HP_Regen += 2;
            Hit_Chanse += 5;
            Basic_Attack_Damage += 5;
        }
        if (gameManager.Level_3_1_Finished && third_given == false) {
            third_given = true;
            Skill_4_Avaliable = true;
            HP_Regen += 2;
            Hit_Chanse += 5;
            Basic_Attack_Damage += 5;
        }
        if (gameManager.Level_3_2_Finished && fourth_given == false)
        {
            fourth_given = true;
            Max_HP += 75;
            Hit_Chanse += 5;
            Basic_Attack_Damage += 10;
            HP_Regen += 5;
        }

            // Called every frame, but SetActive(true) on an already active slot changes nothing.
            Open_Skill_Slots_According_to_the_Avaliability();
    }

    public void Open_Skill_Slots_According_to_the_Avaliability() {
        if (Skill_1_Avaliable)
        {
            Skill_1_SLOT.SetActive(true);
        }
        if (Skill_2_Avaliable)
        {
            Skill_2_SLOT.SetActive(true);
        }
        if (Skill_3_Avaliable)
        {
            Skill_3_SLOT.SetActive(true);
        }
        if (Skill_4_Avaliable)
        {
            Skill_4_SLOT.SetActive(true);
        }
    }

    /// <summary>
    /// Runs on the game manager's Turn_Pass_Event; at 195 of 200 HP with regen 10, HP ends at 200.
    /// </summary>
    public void Update_On_Turn_Pass() {
        // These calls already clamp to the maximums, before the hard caps of 100 stamina and 5 mana.
        Rechieve_HP(HP_Regen);
        Rechieve_MANA(Mana_Regen);
        Rechieve_STAMINA(Stamina_Regen);

        if (Current_HP >= Max_HP) 
        {
            Current_HP = Max_HP;
        }
        if (Current_Stamina >= 100)
        {
            Current_Stamina = 100;
        }
        if (Current_Mana >= 5)
        {
            Current_Mana = 5;
        }
    }

    public void Rechieve_Damage(int damage) {
        // Armour is subtracted flat and the result floored at 0: 25 against 5 costs 20 HP, and
        // against 55 while Defend is active, nothing.
        damage -= Armour;

        if (damage < 0) {
            damage = 0;
        }

        Current_HP -= damage;
        GetComponent<Animator>().SetTrigger("Taking Damage");
        GameObject.Find("(!)Effect Player").GetComponent<AudioSource>().PlayOneShot(Taking_Damage_Audio_Effect);
      
        

        // Only HP below zero removes the player, so a hit that leaves exactly 0 HP does not;
        // Destroy then triggers OnDestroy, which drops the turn listener.
        if (Current_HP < 0) {
            Destroy(this.gameObject);
        }

    }
    public void Update_Character_Stats() {

        // Each label is found by exact object name every frame and must carry a TMP_Text; critical
        // and mastery values are shown with a percent sign.
        GameObject.Find("(!)HP / Text"). GetComponent<TMP_Text>().text = Current_HP.ToString() + " / " + Max_HP.ToString();
        GameObject.Find("(!)Stamina / Text").GetComponent<TMP_Text>().text = Current_Stamina.ToString() + " / " + Max_Stamina.ToString();
        GameObject.Find("(!)Mana / Text").GetComponent<TMP_Text>().text = Current_Mana.ToString() + " / " + Max_Mana.ToString();

        GameObject.Find("(!)HP Regen"). GetComponent<TMP_Text>().text = "+"+HP_Regen.ToString();
        GameObject.Find("(!)Stamina Regen").GetComponent<TMP_Text>().text = "+" + Stamina_Regen.ToString();
        GameObject.Find("(!)Mana Regen").GetComponent<TMP_Text>().text = "+" + Mana_Regen.ToString();

        GameObject.Find("(!)Armour").GetComponent<TMP_Text>().text = Armour.ToString();
        GameObject.Find("(!)Basic Attack Damage").GetComponent<TMP_Text>().text = Basic_Attack_Damage.ToString();
        GameObject.Find("(!)Hit Chanse"). GetComponent<TMP_Text>().text = Hit_Chanse.ToString()+"%";
        GameObject.Find("(!)Critical Strike Multiplayer").GetComponent<TMP_Text>().text = Crit_Multiplier.ToString() + "%";
        GameObject.Find("(!)Critical Strike Chanse").GetComponent<TMP_Text>().text = Crit_Chanse.ToString() + "%";
        GameObject.Find("(!)Spell Mastery").GetComponent<TMP_Text>().text = Spell_Mastery.ToString() + "%";



    }

}
