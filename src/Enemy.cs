/*
 * Keeps an enemy's combat stats and mirrors them to four UI texts every frame. The player's
 * actions call Rechieve_Damage, which lowers HP, asks the game manager to clear dead enemies,
 * schedules removal at zero HP and otherwise applies regen. Enemy_Plays is the enemy's turn: it
 * rolls against Hit_Chanse and, one second later, passes Damage to the Player's Rechieve_Damage,
 * where the player's armour reduces it. Sounds go through a shared AudioSource found by object
 * name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System;
public class Enemy : MonoBehaviour, IDamageable
{
    [Header("Main")]
    public GameManager gameManager;
    public AudioClip Attack_Audio_Effect;
    public AudioClip Taking_Damage_Audio_Effect;
    [SerializeField] public GameObject text_prefab;

    [Header("Stats")]
    [SerializeField] public int Max_HP = 50;
    [SerializeField] public int Current_HP = 50;
    [SerializeField] public int HP_Regen = 10;
    [SerializeField] public int Damage = 25;
    [SerializeField] public int Hit_Chanse = 60;
    [SerializeField] public int Armour = 5;
    
    [Header("UI")]
    [SerializeField] public TMP_Text HP_Text;
    [SerializeField] public TMP_Text Damage_Text;
    [SerializeField] public TMP_Text Hit_Chanse_Text;
    [SerializeField] public TMP_Text Armour_Text;

    [NonSerialized] int Hit_Chanse_Calculation_Random;

    private void Start()
    {

        // Resolved by exact object name at Start, so Rechieve_Damage relies on Start having run
        // and on that object carrying a GameManager.
        gameManager = GameObject.Find("(!)Game Manager").GetComponent<GameManager>();
    }

    private void Update()
    {

        HP_Text.text = "HP: " + Current_HP.ToString()+"/"+Max_HP.ToString();
        Damage_Text.text = "DMG: " + Damage.ToString();
        Hit_Chanse_Text.text = "Hit Chanse: " + Hit_Chanse.ToString()+"%";
        Armour_Text.text = "Armour: " + Armour.ToString();
    }

    public void Rechieve_Damage(int damage)
    {
        Current_HP -= damage;

        StartCoroutine(Play_Rechieve_Damage_Animation());

        // HP is clamped to zero here; a killing blow gets no regen below, so 0 shows until the
        // object is destroyed.
        if (Current_HP < 0)
        {
            Current_HP = 0;
        }

        StartCoroutine(gameManager.Delayed_Clear_Dead_Enemies());

        if (Current_HP <= 0) {
            StartCoroutine(gameManager.Delayed_Clear_Dead_Enemies());

            // Destroy on this removes only the Enemy component after one second; the GameObject
            // itself stays in the scene until the three-second Destroy below.
            Destroy(this, 1f);
        }

        if (Current_HP <= 0) {
            Destroy(this.gameObject, 3f);
        }
        // Regen is applied on every hit that leaves the enemy alive, after the damage, so a hit
        // of 10 on an enemy with 10 regen leaves HP unchanged.
        if (Current_HP > 0) {
            Current_HP += HP_Regen;
        }

        if (Current_HP > Max_HP) {
            Current_HP = Max_HP;
        }
    }

    IEnumerator Play_Rechieve_Damage_Animation() {
        yield return new WaitForSeconds(0.5f);
        GetComponent<Animator>().SetTrigger("Taking Damage");
        GameObject.Find("(!)Effect Player").GetComponent<AudioSource>().PlayOneShot(Taking_Damage_Audio_Effect);
    }

    public void Enemy_Plays()
    {
        GetComponent<Animator>().SetTrigger("Attacking");
        StartCoroutine(Play_Attack_Sound());
        Main_Character Player = GameObject.Find("Player").GetComponent<Main_Character>();
        // The int overload excludes the upper bound, so the roll is 1 to 99; with Hit_Chanse 60,
        // rolls 1 to 59 hit, 59 chances in 99.
        Hit_Chanse_Calculation_Random = UnityEngine.Random.Range(1, 100);
        if (Hit_Chanse_Calculation_Random < Hit_Chanse)
        {
            StartCoroutine(Deal_Damage_to_Player());
        }
    }

    IEnumerator Play_Attack_Sound() {

        yield return new WaitForSeconds(1f);
        GameObject.Find("(!)Effect Player").GetComponent<AudioSource>().PlayOneShot(Attack_Audio_Effect);
    }

    /// <summary>
    /// The target is looked up by name after the one-second wait, and Main_Character subtracts its
    /// own Armour from Damage, so 25 against armour 5 costs the player 20 HP.
    /// </summary>
    IEnumerator Deal_Damage_to_Player() {
        yield return new WaitForSeconds(1f);
        GameObject.Find("Player").GetComponent<Main_Character>().Rechieve_Damage(Damage);
    }

}
