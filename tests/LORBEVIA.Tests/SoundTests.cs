using System.Linq;
using LORBEVIA.Host;
using UnityEngine;
using Xunit;

namespace LORBEVIA.Tests
{
    public class SoundTests
    {
        [Fact]
        public void BGM_fades_in_cross_fades_and_fades_out_on_its_two_channels_at_the_master_volume()
        {
            TestData.Common(TestData.NewFolder());
            var bgm = BGMPlayer.Instance;
            AudioSource a = TestData.Channel(bgm, "BGMPlayerAudioSource_0"), b = TestData.Channel(bgm, "BGMPlayerAudioSource_1");
            bgm.MasterVolume = 0.8f;
            bgm.Play("title");
            Assert.True(HostPlayer.RunUntil(bgm.IsPlaying, 10));
            HostPlayer.Step(25);
            Assert.InRange(a.volume, 0.1f, 0.3f);
            HostPlayer.Step(40);
            Assert.Equal(("title", true, 0.4f), (a.clip.name, a.loop, a.volume));

            bgm.Play("battle", 0.5f, 0.5f, 0.5f, false);
            HostPlayer.Step(12);
            Assert.InRange(a.volume, 0.1f, 0.3f);
            Assert.False(b.isPlaying);
            HostPlayer.Step(60);
            Assert.Equal((false, true, "battle", false, 0.4f), (a.isPlaying, b.isPlaying, b.clip.name, b.loop, b.volume));
            Assert.Equal("battle", bgm.CurrentClipName);

            bgm.Stop(0.5f);
            Assert.Equal("", bgm.CurrentClipName);
            HostPlayer.Step(5);
            Assert.True(bgm.IsPlaying());
            HostPlayer.Step(30);
            Assert.False(bgm.IsPlaying());

            // Played while its preload is under way, a clip plays once loaded; a track still loading when another is played is dropped.
            bgm.LoadAudioClip("home");
            bgm.Play("home");
            Assert.True(HostPlayer.RunUntil(bgm.IsPlaying, 10));
            Assert.Equal("home", a.clip.name);
            bgm.Stop(0f);
            bgm.Play("stage");
            bgm.Play("title");
            HostPlayer.Step(90);
            Assert.Equal((true, "title", false), (a.isPlaying, a.clip.name, b.isPlaying));
            Assert.Empty(HostPlayer.Exceptions);
        }

        [Fact]
        public void SE_plays_one_shots_voices_and_labelled_sounds_and_loops_and_stops_them_at_their_master_volumes()
        {
            TestData.Common(TestData.NewFolder(), title: true);    // no scene change stops a fade midway
            var se = SEPlayer.Instance;
            se.SEMasterVolume = 0.5f;
            se.VoiceMasterVolume = 0.6f;
            AudioSource oneShot = TestData.Channel(se, "SEPlayerAudioSource_0"), voice = TestData.Channel(se, "SEPlayerAudioSource_1");
            AudioSource free = TestData.Channel(se, "SEPlayerAudioSource_2");
            se.PlayOneShot("se002");
            se.PlayVoice("v01");
            Assert.Equal(("se002", 0.4f, "v_first_boot v01", 0.6f), (oneShot.oneShots.Single().name, oneShot.volume, string.Join(" ", voice.oneShots.Select(c => c.name)), voice.volume));

            se.PlayOneShot("se003", "hit");
            Assert.Equal(("se003", false, true), (free.clip.name, free.loop, se.IsPlaying("hit")));
            se.Stop("hit");
            Assert.Equal((false, null), (se.IsPlaying("hit"), free.clip));

            se.PlayLoop("rain", "rain", 0.5f, 0.5f);
            HostPlayer.Step(12);
            Assert.InRange(free.volume, 0.1f, 0.3f);
            HostPlayer.Step(20);
            Assert.Equal(("rain", true, true, 0.4f), (free.clip.name, free.loop, se.IsPlaying("rain"), free.volume));
            se.StopLoop("rain", 0.5f);
            HostPlayer.Step(5);
            Assert.True(se.IsPlaying("rain"));
            HostPlayer.Step(30);
            Assert.False(free.isPlaying);
            se.PlayOneShot("se003", "hit");    // the faded channel's next sound is heard
            HostPlayer.Step();
            Assert.Equal(("se003", 0.4f), (free.clip.name, free.volume));
            Assert.Empty(HostPlayer.Exceptions);
        }

        [Fact]
        public void Scene_sound_players_hand_their_sounds_to_the_BGM_and_SE_players()
        {
            TestData.Common(TestData.NewFolder(), title: true);    // SimpleBGMPlayer plays the title splash's song: StartTests
            var conditioned = Inspector.Create<ConditionedBGMPlayer>("MainBGM", null, p => p.Set("bgmFileName", "stage").Set("conditionedBgmFileName", "stage_special"));
            Inspector.Create<HomeBGMPlayer>("HomeBGM", null, p => p.Set("mainBgmPlayer", conditioned));
            HostPlayer.Step();
            HomeBGMPlayer.Play();
            Assert.Equal("stage", BGMPlayer.Instance.CurrentClipName);
            HostPlayer.Step(120);
            UserDataHolder.Instance.IsSpecialMode = true;
            HomeBGMPlayer.Play();
            Assert.Equal("stage_special", BGMPlayer.Instance.CurrentClipName);
            Inspector.Create<SimpleBGMPlayer>("Silence").PlayBGM();
            Assert.Equal("", BGMPlayer.Instance.CurrentClipName);

            var sound = Inspector.Create<SimpleSoundPlayer>("Sound", null, p => p.Set("fileName", "se010"));
            sound.PlaySE();
            sound.PlayDecisionSE();
            sound.PlayVoice();
            sound.PlayOneShot("door");
            Inspector.Create<RandomSoundPlayer>("Random", null, p => p.Set("fileName", new[] { "v05" }).Set("soundTag", SEPlayer.Tag.Voice)).Play();
            Assert.Equal(new[] { "se010", "se001" }, TestData.Channel(SEPlayer.Instance, "SEPlayerAudioSource_0").oneShots.Select(c => c.name));
            Assert.Equal(new[] { "v_first_boot", "se010", "v05" }, TestData.Channel(SEPlayer.Instance, "SEPlayerAudioSource_1").oneShots.Select(c => c.name));    // after the title's first-boot voice
            Assert.True(SEPlayer.Instance.IsPlaying("door"));
        }
    }
}
