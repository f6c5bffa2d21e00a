/*
 * Checks the game's behaviour end to end. Each test gets a freshly loaded scene and drives it with
 * the same typed commands as the start. It then reads scripts, labels and captured console output
 * by looking objects up by name. Random outcomes are pinned by setting hit chances to 0 or 100,
 * and stats are tuned directly between commands. Waits of a few seconds let the enemies' turn play
 * out in game time. Parallel runs are off because the engine's scene and clock are static.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The scene and the player loop are one per process, as in Unity.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job of ../shared/jobs.md, through the scene that the start loads and its commands, then
/// the rules that the jobs rest on.
/// </summary>
public class Job_Tests
{
    /// <summary>
    /// Captures everything printed, including miss messages and Show output, for the asserts to
    /// search.
    /// </summary>
    readonly StringWriter console = new StringWriter();

    /// <summary>
    /// xUnit builds a new instance for each test, so each one starts with an empty capture and a
    /// reloaded scene.
    /// </summary>
    public Job_Tests()
    {
        Console.SetOut(console);
        Scene_Loader.Load();
    }

    static void Run(params string[] commands)
    {
        foreach (var command in commands) Commands.Run(command);
    }

    /// <summary>
    /// These are looked up afresh on every use. Find skips inactive objects, and destroyed ones,
    /// which leave the scene.
    /// </summary>
    static GameManager Game => GameObject.Find("(!)Game Manager").GetComponent<GameManager>();
    static Main_Character Player => GameObject.Find("Player").GetComponent<Main_Character>();
    static AudioSource Music => GameObject.Find("(!)Music Player").GetComponent<AudioSource>();
    static Button Button(string name) => UnityEngine.Object.FindObjectsOfType<Button>(true).First(b => b.name == name);
    static string Label(string name) => GameObject.Find(name).GetComponent<TMP_Text>().text;

    /// <summary>
    /// Only enemies already on the field are changed; enemies spawned later keep their prefab
    /// values.
    /// </summary>
    static void Enemies(int hit_Chanse, int damage = 25)
    {
        foreach (var enemy in Game.Current_Enemies)
        {
            enemy.Hit_Chanse = hit_Chanse;
            enemy.Damage = damage;
        }
    }

    /// <summary>
    /// The button's name is the failure message, which shows which button failed.
    /// </summary>
    static void Open(bool open, params string[] buttons)
    {
        foreach (var button in buttons) Assert.True(open == (Button(button).IsActive() && Button(button).interactable), button);
    }

    [Fact]
    public void Start_shows_the_map_with_level_1_open()
    {
        Assert.Equal(RenderMode.ScreenSpaceOverlay, Game.Map_Canvas.renderMode);
        Assert.Equal(("Map_Audio", true), (Music.clip.name, Music.isPlaying));
        Assert.Equal(("Turn 1", "Player Turn"), (Label("Turn_Count_Text"), Label("Turn_Text")));
        Open(true, "Level_1");
        Open(false, "Level_2_1", "Level_2_2", "Level_3_1", "Level_3_2", "Level_4");
    }

    [Fact]
    public void Entering_a_level_locks_it_and_opens_the_next_tier()
    {
        // Level_2_1 starts locked, so this click spawns nothing.
        Run("click Level_2_1");
        Assert.Empty(Game.Current_Enemies);

        Run("click Level_1");
        Open(true, "Level_2_1", "Level_2_2");
        Open(false, "Level_1", "Level_3_1", "Level_3_2", "Level_4");

        Run("click Level_2_2");
        Open(true, "Level_2_1", "Level_3_1", "Level_3_2");
        Open(false, "Level_2_2", "Level_4");

        Run("click Level_3_1");
        Open(true, "Level_3_2", "Level_4");
        Open(false, "Level_3_1");

        // The second Level_4 click hits a locked button, so only one boss is spawned.
        Run("click Level_4", "wait 1", "click Level_4");
        Open(false, "Level_4");
        Assert.Single(Game.Current_Enemies, enemy => enemy.name == "Enemy_3(Clone)");
    }

    [Theory]
    [InlineData("Level_1", "Enemy_1(Clone)@1 Enemy_1(Clone)@2", "War_Audio")]
    [InlineData("Level_1 Level_2_1", "Enemy_1(Clone)@1 Enemy_1(Clone)@2", "War_Audio")]
    [InlineData("Level_1 Level_2_2", "Enemy_2(Clone)@1", "War_Audio")]
    [InlineData("Level_1 Level_2_1 Level_3_1", "Enemy_2(Clone)@1 Enemy_2(Clone)@2", "War_Audio")]
    [InlineData("Level_1 Level_2_1 Level_3_2", "Enemy_1(Clone)@1 Enemy_1(Clone)@2 Enemy_1(Clone)@3 Enemy_1(Clone)@4", "War_Audio")]
    [InlineData("Level_1 Level_2_1 Level_3_1 Level_4", "Enemy_3(Clone)@2", "Boss_Audio")]
    public void Entering_a_level_spawns_its_enemies_and_plays_its_music(string levels, string enemies, string music)
    {
        var before = levels.Split(' ');
        foreach (var level in before.SkipLast(1)) Run("click " + level);
        // Enemies from the earlier levels stay, so only those past this count are compared.
        var count = Game.Current_Enemies.Count;
        Run("click " + before.Last());

        // x / 2 recovers the spawn slot: the boss at x = 4 reads as Enemy_3(Clone)@2.
        var spawned = Game.Current_Enemies.Skip(count).Select(enemy => enemy.name + "@" + enemy.transform.position.x / 2);
        Assert.Equal(enemies, string.Join(" ", spawned));
        Assert.Equal((music, RenderMode.WorldSpace, true, true), (Music.clip.name, Game.Map_Canvas.renderMode, Game.Is_In_Battle, Game.Is_Player_Turn));
    }

    [Fact]
    public void Basic_attack_hits_one_enemy_or_misses_then_the_enemies_play()
    {
        Run("click Level_1");
        Enemies(hit_Chanse: 0);
        Player.Hit_Chanse = 100;
        Run("click Basic_Attack_Button");
        // 50 - 30, then the hit enemy's regen of 10.
        Assert.Equal(30 + 50, Game.Current_Enemies.Sum(enemy => enemy.Current_HP));
        // The attack ends the player's turn at once, before any wait.
        Assert.Equal((2, false), (Game.Turn_Count, Game.Is_Player_Turn));

        // Five seconds let the enemies' turn finish. At 0 hit chance the enemies never hurt the
        // player.
        Run("wait 5");
        Player.Hit_Chanse = 0;
        Run("click Basic_Attack_Button", "wait 5");
        Assert.Contains("Miss !", console.ToString());
        Assert.Equal(30 + 50, Game.Current_Enemies.Sum(enemy => enemy.Current_HP));
        Assert.Equal((3, true), (Game.Turn_Count, Game.Is_Player_Turn));
    }

    [Fact]
    public void Defend_adds_armour_until_two_turns_have_passed()
    {
        Run("click Level_1");
        Enemies(hit_Chanse: 0);
        Player.Hit_Chanse = 0;
        Run("click Basic_Defend_Button");
        // Base armour of 5 plus 50.
        Assert.Equal(55, Player.Armour);
        Open(false, "Basic_Defend_Button");

        // The second defend click is refused while defending, and the attack passes the turn, so
        // armour is still 55 at turn 3.
        Run("wait 5", "click Basic_Defend_Button", "click Basic_Attack_Button", "wait 5");
        Assert.Equal((3, 55), (Game.Turn_Count, Player.Armour));
        Open(false, "Basic_Defend_Button");

        Run("click Basic_Attack_Button", "wait 5");
        // Two turns on, armour is back at its base of 5 and the button reopens.
        Assert.Equal((4, 5), (Game.Turn_Count, Player.Armour));
        Open(true, "Basic_Defend_Button");
    }

    [Fact]
    public void Skill_1_needs_more_than_45_stamina_and_hits_every_enemy_twice_as_hard()
    {
        Run("click Level_1");
        Player.Basic_Attack_Damage = 10;
        Player.Stamina_Regen = 0;
        Player.Current_Stamina = 45;
        Run("click Skill_1_Button");
        // 45 is not enough, so nothing is spent and the turn stays with the player.
        Assert.Equal((45, true), (Player.Current_Stamina, Game.Is_Player_Turn));

        Player.Current_Stamina = 46;
        Run("click Skill_1_Button");
        // 46 less a cost of 45 leaves 1.
        Assert.Equal(1, Player.Current_Stamina);
        Assert.All(Game.Current_Enemies, enemy => Assert.Equal(50 - 20 + 10, enemy.Current_HP));
    }

    [Fact]
    public void Skill_2_needs_more_than_2_mana_and_heals_30_up_to_max_HP()
    {
        // Level_1 and Level_2_1 bring two enemies each, four in all.
        Run("click Level_1", "click Level_2_1");
        Enemies(hit_Chanse: 0);
        (Player.HP_Regen, Player.Mana_Regen, Player.Current_HP, Player.Current_Mana) = (0, 0, 100, 2);
        Run("click Skill_2_Button");
        Assert.Equal((100, 2, true), (Player.Current_HP, Player.Current_Mana, Game.Is_Player_Turn));

        Player.Current_Mana = 3;
        Run("click Skill_2_Button");
        // HP is 100 + 30, and mana is 3 less a cost of 2.
        Assert.Equal((130, 1), (Player.Current_HP, Player.Current_Mana));

        // Four enemies play for 7 s.
        (Player.Current_HP, Player.Current_Mana) = (190, 5);
        Run("wait 8", "click Skill_2_Button");
        // 190 + 30 is capped at the max of 200.
        Assert.Equal((200, 3), (Player.Current_HP, Player.Current_Mana));
    }

    [Fact]
    public void Skill_3_needs_more_than_3_mana_and_raises_crit_chance_by_10()
    {
        Run("click Level_1", "click Level_2_2");
        (Player.Mana_Regen, Player.Current_Mana) = (0, 3);
        Run("click Skill_3_Button");
        // 3 mana is refused, and crit chance keeps its start value of 10.
        Assert.Equal((3, 10f), (Player.Current_Mana, Player.Crit_Chanse));

        Player.Current_Mana = 4;
        Run("click Skill_3_Button");
        Assert.Equal((1, 20f, false), (Player.Current_Mana, Player.Crit_Chanse, Game.Is_Player_Turn));
    }

    [Fact]
    public void Skill_4_needs_more_than_80_stamina_hits_every_enemy_three_times_as_hard_then_raises_damage()
    {
        Run("click Level_1", "click Level_2_1", "click Level_3_1");
        (Player.Stamina_Regen, Player.Basic_Attack_Damage, Player.Current_Stamina) = (0, 10, 80);
        // Three levels have brought six enemies. 80 stamina is refused.
        Run("click Skill_4_Button");
        Assert.Equal((80, 10), (Player.Current_Stamina, Player.Basic_Attack_Damage));

        Player.Current_Stamina = 81;
        Run("click Skill_4_Button");
        Assert.Equal((1, 30), (Player.Current_Stamina, Player.Basic_Attack_Damage));
        Assert.Equal(6, Game.Current_Enemies.Count);
        // Each enemy takes 3 × 10 = 30, so the hit uses the damage from before the raise to 30.
        // Hitting after the raise would deal 90 and kill them.
        Assert.All(Game.Current_Enemies, enemy => Assert.Equal(50 - 30 + 10, enemy.Current_HP));
    }

    [Fact]
    public void Enemy_turn_each_enemy_attacks_once_then_the_turn_passes_with_regen()
    {
        Run("click Level_1");
        Enemies(hit_Chanse: 100);
        (Player.Hit_Chanse, Player.Current_HP, Player.Current_Stamina, Player.Current_Mana) = (0, 150, 50, 1);
        Run("click Basic_Attack_Button");
        // The turn passes with regen right after the attack: 150 + 10 HP, 50 + 5 stamina, 1 + 1
        // mana.
        Assert.Equal((2, 160, 55, 2), (Game.Turn_Count, Player.Current_HP, Player.Current_Stamina, Player.Current_Mana));

        Run("wait 5");
        // Each hit deals 25 less the player's armour of 5.
        Assert.Equal((160 - 2 * 20, true), (Player.Current_HP, Game.Is_Player_Turn));
        Assert.All(Game.Current_Enemies, enemy => Assert.Equal(new[] { "Attacking" }, enemy.GetComponent<Animator>().triggers));
        var effects = GameObject.Find("(!)Effect Player").GetComponent<AudioSource>().oneShots;
        // Both Enemy_1 clones hold the prefab's clip, since Instantiate repoints only references
        // to copied objects. One clip therefore counts both attacks.
        Assert.Equal(2, effects.Count(clip => clip == Game.Current_Enemies[0].Attack_Audio_Effect));
    }

    [Fact]
    public void Armour_floors_enemy_damage_at_zero_and_regen_stops_at_the_caps()
    {
        Run("click Level_1");
        Enemies(hit_Chanse: 100, damage: 3);
        (Player.Hit_Chanse, Player.Current_HP, Player.Current_Stamina, Player.Current_Mana) = (0, 195, 98, 5);
        Run("click Basic_Attack_Button", "wait 5");
        // 3 damage against 5 armour deals nothing. 195 + 10 and 98 + 5 are capped at 200 and 100,
        // and mana stays at its cap of 5.
        Assert.Equal((200, 100, 5), (Player.Current_HP, Player.Current_Stamina, Player.Current_Mana));
    }

    [Fact]
    public void Dead_enemies_are_destroyed_and_the_battle_ends_once_none_is_left()
    {
        Run("click Level_1");
        Enemies(hit_Chanse: 0);
        Player.Basic_Attack_Damage = 100;
        // Twice 100 kills both enemies in one blow, yet the battle lasts until they are destroyed.
        Run("click Skill_1_Button");
        Assert.True(Game.Is_In_Battle);
        // A killing blow brings no regen.
        Assert.All(Game.Current_Enemies, enemy => Assert.Equal(0, enemy.Current_HP));

        Run("wait 3.5");
        Assert.Empty(Game.Current_Enemies);
        Assert.Null(GameObject.Find("Enemy_1(Clone)"));
        Assert.Equal((false, RenderMode.ScreenSpaceOverlay, "Map_Audio", true), (Game.Is_In_Battle, Game.Map_Canvas.renderMode, Music.clip.name, Music.isPlaying));
    }

    [Fact]
    public void Clear_Dead_Enemies_removes_every_destroyed_enemy_and_keeps_the_living()
    {
        Run("click Level_1", "click Level_2_1");
        var living = Game.Current_Enemies.Skip(2).ToList();
        // Destroy only takes effect in a later frame, which the short wait runs. The destroyed
        // enemies then compare equal to null but stay in the list until it is cleared.
        UnityEngine.Object.Destroy(Game.Current_Enemies[0]);
        UnityEngine.Object.Destroy(Game.Current_Enemies[1]);
        Run("wait 0.1");
        Game.Clear_Dead_Enemies();
        Assert.Equal(living, Game.Current_Enemies);
        Assert.True(Game.Is_In_Battle);
    }

    [Fact]
    public void Player_is_destroyed_once_his_HP_falls_below_zero()
    {
        Run("click Level_1");
        Enemies(hit_Chanse: 100);
        (Player.Hit_Chanse, Player.Current_HP) = (0, 30);
        // 30 + 10 regen - 2 hits of 20 leaves exactly 0, and the player stays.
        Run("click Basic_Attack_Button", "wait 5");
        Assert.Equal(0, Player.Current_HP);

        // 0 + 10 - 40 = -30, below zero, so the player is destroyed and Find no longer returns
        // him.
        Run("click Basic_Attack_Button", "wait 5");
        Assert.Null(GameObject.Find("Player"));
    }

    [Fact]
    public void Entering_levels_gives_their_rewards()
    {
        var player = Player;
        Run("click Level_1", "click Level_2_1");
        Open(true, "Skill_2_Button");
        Open(false, "Skill_3_Button", "Skill_4_Button");
        Assert.Equal((12, 85f, 35), (player.HP_Regen, player.Hit_Chanse, player.Basic_Attack_Damage));

        Run("click Level_2_2");
        Open(true, "Skill_3_Button");
        Assert.Equal((14, 90f, 40), (player.HP_Regen, player.Hit_Chanse, player.Basic_Attack_Damage));

        Run("click Level_3_1");
        Open(true, "Skill_4_Button");
        Assert.Equal((16, 95f, 45, 200), (player.HP_Regen, player.Hit_Chanse, player.Basic_Attack_Damage, player.Max_HP));

        Run("click Level_3_2");
        Assert.Equal((21, 100f, 55, 275), (player.HP_Regen, player.Hit_Chanse, player.Basic_Attack_Damage, player.Max_HP));
    }

    [Fact]
    public void HUD_labels_follow_the_values_every_frame()
    {
        Run("click Level_1");
        // These values are set straight on the scripts; the labels catch up only on the frames
        // that the wait runs.
        Player.Current_HP = 123;
        Game.Current_Enemies[0].Current_HP = 7;
        (Game.Turn_Count, Game.Is_Player_Turn) = (9, false);
        Run("wait 0.1", "show");
        var screen = console.ToString();
        foreach (var line in new[]
        {
            "(!)HP / Text: 123 / 200", "(!)Stamina / Text: 100 / 100", "(!)Mana / Text: 5 / 5", "(!)HP Regen: +10",
            "(!)Stamina Regen: +5", "(!)Mana Regen: +1", "(!)Armour: 5", "(!)Basic Attack Damage: 30", "(!)Hit Chanse: 80%",
            "(!)Critical Strike Multiplayer: 150%", "(!)Critical Strike Chanse: 10%", "(!)Spell Mastery: 100%",
            "Turn_Count_Text: Turn 9", "Turn_Text: <color=red>Enemy Turn<color=red>",
        })
            Assert.Contains(line, screen);
        // Each clone has its own labels, so changing the first enemy leaves the second at 50/50.
        Assert.Equal("HP: 7/50", Game.Current_Enemies[0].HP_Text.text);
        Assert.Equal("HP: 50/50", Game.Current_Enemies[1].HP_Text.text);
        Assert.Equal("DMG: 25 Hit Chanse: 60% Armour: 5", string.Join(" ", new[]
        {
            Game.Current_Enemies[1].Damage_Text.text, Game.Current_Enemies[1].Hit_Chanse_Text.text, Game.Current_Enemies[1].Armour_Text.text,
        }));
    }

    [Fact]
    public void Destroy_Me_is_gone_2_seconds_after_it_starts()
    {
        // With 0.02 s frames and the extra frame after each command, about 1.84 s of game time
        // have passed here, and 2.16 s at the next assert.
        Run("wait 1.8");
        Assert.NotNull(GameObject.Find("Destroy Me"));
        Run("wait 0.3");
        Assert.Null(GameObject.Find("Destroy Me"));
    }

    [Fact]
    public void Main_Menu_Load_logs_a_key_press()
    {
        Run("wait 0.1");
        Assert.DoesNotContain("A key or mouse click has been detected", console.ToString());
        // The key is down for one frame only.
        Run("key");
        Assert.Contains("A key or mouse click has been detected", console.ToString());
    }

    [Fact]
    public void DropdownSample_shows_both_values_or_an_error_while_nothing_is_selected()
    {
        // The placeholder dropdown starts at -1, so nothing is selected yet.
        Run("click Dropdown Button");
        Assert.Equal("Error: Please make a selection", Label("Dropdown Text"));
        Run("select 2 1", "click Dropdown Button");
        Assert.Equal("Selected values:\n2 - 1", Label("Dropdown Text"));
    }

    [Fact]
    public void Digit_validator_keeps_digits_and_refuses_other_characters()
    {
        Run("type digit 12a3");
        Assert.Contains("123 (caret 3)", console.ToString());
    }

    [Fact]
    public void Phone_number_validator_formats_digits_and_refuses_other_characters()
    {
        // The x is refused, and caret 14 is the length of the formatted number.
        Run("type phone 123x4567890");
        Assert.Contains("(123) 456-7890 (caret 14)", console.ToString());
    }
}
