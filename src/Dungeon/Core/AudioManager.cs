/*
 * Plays looping music and one-shot effects through two AudioSources wired in the scene. Awake
 * publishes the instance through Instance and Start begins the background track. Music calls
 * replace the clip on the music source, so the two tracks never overlap, while effects layer on
 * the sfx source.
 */
using UnityEngine;

namespace Dungeon.Core
{
    public class AudioManager : MonoBehaviour
    {
        public static AudioManager Instance { get; private set; }

        [Header("Источники")]
        [SerializeField] private AudioSource musicSource;
        [SerializeField] private AudioSource sfxSource;

        [Header("Музыка")]
        [SerializeField] private AudioClip backgroundMusic;
        [SerializeField] private AudioClip battleMusic;

        [Header("Эффекты и голос")]
        [SerializeField] private AudioClip diceClip;
        [SerializeField] private AudioClip inventoryClip;
        [SerializeField] private AudioClip voiceCantReach;
        [SerializeField] private AudioClip voiceCombatStart;

        private void Awake()
        {
            // Whichever AudioManager wakes last owns Instance.
            Instance = this;
        }

        private void Start()
        {
            PlayBackgroundMusic();
        }

        public void PlayBackgroundMusic() => PlayMusic(backgroundMusic);
        public void PlayBattleMusic()     => PlayMusic(battleMusic);

        public void PlayDice()             => sfxSource.PlayOneShot(diceClip);
        public void PlayInventory()        => sfxSource.PlayOneShot(inventoryClip);
        public void PlayVoiceCantReach()   => sfxSource.PlayOneShot(voiceCantReach);
        public void PlayVoiceCombatStart() => sfxSource.PlayOneShot(voiceCombatStart);

        private void PlayMusic(AudioClip clip)
        {
            // Assigning the clip and calling Play starts the track from its beginning, even when
            // that clip was already playing.
            musicSource.clip = clip;
            musicSource.loop = true;
            musicSource.Play();
        }
    }
}
