using System.Linq;
using LORBEVIA.Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static LORBEVIA.Tests.TestServer;

namespace LORBEVIA.Tests
{
    public class OptionTests
    {
        /// <summary>The options window, opened from home.</summary>
        internal static OptionWindow Open()
        {
            Assert.True(HostPlayer.Press("OptionButton"));
            Assert.True(HostPlayer.RunUntil(() => Find<OptionWindow>() != null, 600));
            HostPlayer.Step(2);
            return Find<OptionWindow>();
        }

        private static T Field<T>(OptionWindow w, string name) { return (T)w.Get(name); }

        [Fact]
        public void Window_shows_the_settings_and_its_controls_change_them_into_the_save()
        {
            HomeTests.AtHome();
            string folder = HostPlayer.PersistentDataPath;
            var w = Open();
            Assert.Equal(BGMPlayer.Instance.MasterVolume, Field<Slider>(w, "bgmSlider").value);
            Assert.Equal(SEPlayer.Instance.SEMasterVolume, Field<Slider>(w, "seSlider").value);
            Assert.Equal(1f, Field<Slider>(w, "speedSlider").value);
            Assert.Equal(new[] { true, false }, Field<Toggle[]>(w, "purchaseToggle").Select(t => t.isOn));

            // The player drags the sliders.
            Field<Slider>(w, "bgmSlider").value = 0.2f;
            Field<Slider>(w, "seSlider").value = 0.3f;
            Field<Slider>(w, "voiceSlider").value = 0.4f;
            Field<Slider>(w, "speedSlider").value = 2f;
            HostPlayer.Step(80);
            var se = TestData.Channel(SEPlayer.Instance, "SEPlayerAudioSource_0");
            var voice = TestData.Channel(SEPlayer.Instance, "SEPlayerAudioSource_1");
            Assert.Equal("se001", se.oneShots.Last().name);
            Assert.StartsWith("sample00", voice.oneShots.Last().name);    // after the title's first-boot voice
            Assert.Equal(0.3f * 0.8f, se.volume, 4);
            Assert.Equal(0.4f, voice.volume, 4);
            Assert.Equal(0.2f * 0.5f, TestData.Channel(BGMPlayer.Instance, "BGMPlayerAudioSource_1").volume, 4);
            Assert.True(HostPlayer.Press("VoiceSwitch"));    // the voice's switch: off is silent
            Assert.Equal(0f, SEPlayer.Instance.VoiceMasterVolume);

            Assert.True(HostPlayer.Press("CloseButton"));
            Assert.True(HostPlayer.RunUntil(() => Find<OptionWindow>() == null, 600));
            HostPlayer.Pause(true);    // the game goes to the background: it saves
            var save = TestData.Common(folder);
            Assert.Equal((0.2f, 0.3f, 0f, 2f, false), (save.bgmVolume, save.seVolume, save.voiceVolume, save.playSpeed, save.isSpecialMode));
            Assert.Empty(HostPlayer.Exceptions);
        }

        [Fact]
        public void Without_the_special_item_the_mask_prompts_the_shop()
        {
            HomeTests.AtHome();
            var w = Open();
            Assert.True(Field<GameObject>(w, "purchaseMask").activeSelf);
            Assert.True(HostPlayer.Press("PurchaseMask"));
            Assert.Equal("スペシャルモード", ((Text)Dialog().Get("header")).text);
            ClickDialog(1);
            Assert.True(HostPlayer.RunUntil(() => BattleTests.Loaded(OptionScenes.Shop), 600));
            Assert.Empty(HostPlayer.Exceptions);
        }
    }
}
