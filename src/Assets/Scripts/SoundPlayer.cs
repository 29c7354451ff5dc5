/*
 * Persists across scene loads and plays every sound through one AudioSource: music tracks replace
 * the source's clip, and effects play as one-shots over it. Clips are looked up by name in a
 * dictionary filled from the inspector fields in Awake. For effects with variations, a bare base
 * name gets a random numeric suffix, so callers pass "sfx_lava_splash" and hear one of two clips.
 * Whenever music stops, Update starts the gameplay loop, so the intro and any finished track hand
 * over to it.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundPlayer : MonoBehaviour
{
    /// <summary>
    /// Keys are the strings callers pass to PlayAudioClip, and an unknown key makes the indexer
    /// throw KeyNotFoundException.
    /// </summary>
    private Dictionary<string, AudioClip> mSoundDictionary = new Dictionary<string, AudioClip>();

    public AudioClip sfx_menu_select;
    public AudioClip sfx_menu_confirm;
    public AudioClip sfx_menu_back;
    public AudioClip sfx_point_click;
    public AudioClip sfx_attack_sound;
    public AudioClip sfx_jump;
    public AudioClip sfx_walk_step_1;
    public AudioClip sfx_walk_step_2;
    public AudioClip sfx_walk_step_3;
    public AudioClip sfx_volcano_rumble_short;
    public AudioClip sfx_volcano_rumble_long;
    public AudioClip sfx_lava_splash_1;
    public AudioClip sfx_lava_splash_2;
    public AudioClip sfx_attacker_grunt_1;
    public AudioClip sfx_attacker_grunt_2;
    public AudioClip sfx_attacker_grunt_3;
    public AudioClip sfx_damaged_grunt_1;
    public AudioClip sfx_damaged_grunt_2;
    public AudioClip sfx_stun_finished_1;
    public AudioClip sfx_stun_finished_2;
    public AudioClip sfx_stun_finished_3;
    public AudioClip sfx_death_scream;
    public AudioClip sfx_respawn;
    public AudioClip sfx_rock_smash_1;
    public AudioClip sfx_rock_smash_2;
    public AudioClip sfx_rock_smash_3;
    public AudioClip sfx_goat_1;
    public AudioClip sfx_goat_2;
    public AudioClip sfx_goat_3;

    public AudioClip music_intro;
    public AudioClip music_gameplay_loop;
    public AudioClip music_death;
    public AudioClip music_victory;

    private AudioSource mAudioSource;

    /// <summary>
    /// Building the dictionary in Awake makes lookups possible before any Start runs, but
    /// PlayAudioClip also needs mAudioSource, which is set in Start.
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad(this);
        InitSoundDictionary();
    }

    void Start()
    {
        mAudioSource = GetComponent<AudioSource>();
        mAudioSource.volume = 0.75f;
        mAudioSource.clip = mSoundDictionary["music_intro"];
        mAudioSource.Play();
    }

    void Update()
    {
        // This also restarts the gameplay loop each time it ends, which keeps it looping.
        if (!mAudioSource.isPlaying)
        {
            mAudioSource.clip = mSoundDictionary["music_gameplay_loop"];
            mAudioSource.Play();
        }
    }

    /// <summary>
    /// Each key matches its field name, and Dictionary.Add throws on a repeated key, so a new clip
    /// needs one entry under a new name.
    /// </summary>
    private void InitSoundDictionary()
    {
        mSoundDictionary.Add("sfx_menu_select", sfx_menu_select);
        mSoundDictionary.Add("sfx_menu_confirm", sfx_menu_confirm);
        mSoundDictionary.Add("sfx_menu_back", sfx_menu_back);
        mSoundDictionary.Add("sfx_point_click", sfx_point_click);
        mSoundDictionary.Add("sfx_attack_sound", sfx_attack_sound);
        mSoundDictionary.Add("sfx_jump", sfx_jump);
        mSoundDictionary.Add("sfx_walk_step_1", sfx_walk_step_1);
        mSoundDictionary.Add("sfx_walk_step_2", sfx_walk_step_2);
        mSoundDictionary.Add("sfx_walk_step_3", sfx_walk_step_3);
        mSoundDictionary.Add("sfx_volcano_rumble_short", sfx_volcano_rumble_short);
        mSoundDictionary.Add("sfx_volcano_rumble_long", sfx_volcano_rumble_long);
        mSoundDictionary.Add("sfx_lava_splash_1", sfx_lava_splash_1);
        mSoundDictionary.Add("sfx_lava_splash_2", sfx_lava_splash_2);
        mSoundDictionary.Add("sfx_attacker_grunt_1", sfx_attacker_grunt_1);
        mSoundDictionary.Add("sfx_attacker_grunt_2", sfx_attacker_grunt_2);
        mSoundDictionary.Add("sfx_attacker_grunt_3", sfx_attacker_grunt_3);
        mSoundDictionary.Add("sfx_damaged_grunt_1", sfx_damaged_grunt_1);
        mSoundDictionary.Add("sfx_damaged_grunt_2", sfx_damaged_grunt_2);
        mSoundDictionary.Add("sfx_stun_finished_1", sfx_stun_finished_1);
        mSoundDictionary.Add("sfx_stun_finished_2", sfx_stun_finished_2);
        mSoundDictionary.Add("sfx_stun_finished_3", sfx_stun_finished_3);
        mSoundDictionary.Add("sfx_death_scream", sfx_death_scream);
        mSoundDictionary.Add("sfx_respawn", sfx_respawn);
        mSoundDictionary.Add("sfx_rock_smash_1", sfx_rock_smash_1);
        mSoundDictionary.Add("sfx_rock_smash_2", sfx_rock_smash_2);
        mSoundDictionary.Add("sfx_rock_smash_3", sfx_rock_smash_3);
        mSoundDictionary.Add("sfx_goat_1", sfx_goat_1);
        mSoundDictionary.Add("sfx_goat_2", sfx_goat_2);
        mSoundDictionary.Add("sfx_goat_3", sfx_goat_3);
        mSoundDictionary.Add("music_intro", music_intro);
        mSoundDictionary.Add("music_gameplay_loop", music_gameplay_loop);
        mSoundDictionary.Add("music_death", music_death);
        mSoundDictionary.Add("music_victory", music_victory);
    }

    public void PlayAudioClip(string clipName)
    {
        // Any name containing "music_" goes to the music path, whatever else it contains.
        if (clipName.Contains("music_"))
        {
            PlayNextMusicTrack(clipName);
            return;
        }

        // Only the exact base names listed in GetVariationCount get a suffix; a full name such as
        // "sfx_walk_step_2" returns 0 and plays that clip directly.
        int variationCount = GetVariationCount(clipName);
        if (variationCount > 0)
        {
            clipName += GetRandomVariationSuffix(variationCount);
        }

        AudioClip clip = mSoundDictionary[clipName];
        mAudioSource.PlayOneShot(clip);
    }

    public void PlayNextMusicTrack(string trackName)
    {
        AudioClip clip = mSoundDictionary[trackName];
        // The new track replaces whatever was playing on the shared source.
        mAudioSource.Stop();
        mAudioSource.clip = clip;
        mAudioSource.Play();
    }

    private string GetRandomVariationSuffix(int variationCount)
    {
        // Random.Range with int bounds excludes the upper one, so a count of 3 gives 0 to 2 and a
        // suffix of "_1" to "_3".
        int variation = Random.Range(0, variationCount) + 1;
        string suffix = "_" + variation;

        return suffix;
    }

    private int GetVariationCount(string clipName)
    {
        // Counts must match the numbered fields, because a count larger than the clips present
        // would make the lookup throw.
        switch (clipName)
        {
            case "sfx_walk_step":
                return 3;
            case "sfx_lava_splash":
                return 2;
            case "sfx_attacker_grunt":
                return 3;
            case "sfx_damaged_grunt":
                return 2;
            case "sfx_stun_finished":
                return 3;
            case "sfx_rock_smash":
                return 3;
            case "sfx_goat":
                return 2;
        }
        return 0;
    }
}
