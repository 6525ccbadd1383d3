using System.IO;
using System.Linq;
using LORBEVIA.Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace LORBEVIA.Tests
{
    public class OptionTests
    {
        private static OptionWindow Open()
        {
            OptionScenes.Install();
            SceneSequencer.AddScene(OptionScenes.Option);
            Assert.True(HostPlayer.RunUntil(() => Object.FindObjectOfType<OptionWindow>() != null, 600));
            HostPlayer.Step(2);
            return Object.FindObjectOfType<OptionWindow>();
        }

        private static T Field<T>(OptionWindow w, string name) { return (T)w.Get(name); }

        [Fact]
        public void Window_shows_the_settings_and_its_handlers_change_them_into_the_save()
        {
            string folder = TestData.NewFolder();
            var save = TestData.Common(folder, title: true);
            foreach (string bundle in new[] { "001", "005", "019" }) File.WriteAllText(Path.Combine(folder, bundle), "");
            BGMPlayer.Instance.MasterVolume = 0.6f;
            SEPlayer.Instance.SEMasterVolume = 0.7f;
            UserDataHolder.Instance.PlaySpeed = 1.5f;
            UserDataHolder.Instance.IsSpecialMode = true;

            var w = Open();
            Assert.Equal(0.6f, Field<Slider>(w, "bgmSlider").value);
            Assert.Equal(0.7f, Field<Slider>(w, "seSlider").value);
            Assert.Equal(1f, Field<Slider>(w, "voiceSlider").value);
            Assert.Equal(1.5f, Field<Slider>(w, "speedSlider").value);
            Assert.Equal(new[] { false, true }, Field<Toggle[]>(w, "purchaseToggle").Select(t => t.isOn));
            Assert.False(Field<GameObject>(w, "purchaseMask").activeSelf);
            Assert.Equal("option_special", BGMPlayer.Instance.CurrentClipName);

            Field<Slider>(w, "bgmSlider").value = 0.2f;
            Field<Slider>(w, "seSlider").value = 0.3f;
            Field<Slider>(w, "voiceSlider").value = 0.4f;
            Field<Slider>(w, "speedSlider").value = 2f;
            Field<Toggle[]>(w, "purchaseToggle")[1].isOn = false;
            HostPlayer.Step(80);
            var se = TestData.Channel(SEPlayer.Instance, "SEPlayerAudioSource_0");
            var voice = TestData.Channel(SEPlayer.Instance, "SEPlayerAudioSource_1");
            Assert.Equal("se001", se.oneShots.Single().name);
            Assert.StartsWith("sample00", voice.oneShots.Last().name);    // after the title's first-boot voice
            Assert.Equal(0.3f * 0.8f, se.volume, 4);
            Assert.Equal(0.4f, voice.volume, 4);
            Assert.Equal("option", BGMPlayer.Instance.CurrentClipName);
            Assert.Equal(0.2f * 0.5f, TestData.Channel(BGMPlayer.Instance, "BGMPlayerAudioSource_1").volume, 4);
            Assert.False(UserDataHolder.Instance.IsSpecialMode);

            GameData.Instance.GetSaveLoadManager().SaveCurrentData();
            save = TestData.Common(folder);
            Assert.Equal((0.2f, 0.3f, 0.4f, 2f, false), (save.bgmVolume, save.seVolume, save.voiceVolume, save.playSpeed, save.isSpecialMode));
            Assert.Empty(HostPlayer.Exceptions);
        }

        [Fact]
        public void Without_the_item_the_mask_prompts_the_shop_and_without_bundles_special_mode_asks_to_download()
        {
            var save = TestData.Common(TestData.NewFolder(), title: true);
            save.serverDataUser.is_special = 0;
            save.serverDataMasterProducts = TestServer.Instance.Master.products;    // what the login gave, which the shop lists
            BootPurchaser.Instance.WakeupPurchaser();                                // as the home menu does
            var w = Open();
            Assert.True(Field<GameObject>(w, "purchaseMask").activeSelf);
            Assert.Equal(new[] { true, false }, Field<Toggle[]>(w, "purchaseToggle").Select(t => t.isOn));

            Field<GameObject>(w, "purchaseMask").GetComponent<Button>().onClick.Invoke();
            var dialog = Object.FindObjectOfType<CommonDialogSetter>();
            Assert.Equal("スペシャルモード", ((Text)dialog.Get("header")).text);
            dialog.OnClicked(1);
            Assert.True(HostPlayer.RunUntil(() => SceneManager.GetSceneByName(OptionScenes.Shop).isLoaded, 600));
            Object.Destroy(dialog.gameObject);
            HostPlayer.Step();

            save.serverDataUser.is_special = 1;
            Field<Toggle[]>(w, "purchaseToggle")[1].isOn = true;
            dialog = Object.FindObjectOfType<CommonDialogSetter>();
            Assert.Contains("9MB", ((Text)dialog.Get("body")).text);
            Assert.Equal(new[] { true, false }, Field<Toggle[]>(w, "purchaseToggle").Select(t => t.isOn));
            Assert.False(UserDataHolder.Instance.IsSpecialMode);
            Assert.Empty(HostPlayer.Exceptions);
        }

        [Fact]
        public void Volume_changers_set_the_master_volume_of_their_sound_type()
        {
            TestData.Common(TestData.NewFolder());
            SoundVolumeChanger Changer(SoundVolumeChanger.SoundType type) => Inspector.Create<SoundVolumeChanger>(type.ToString(), null, c => c.Set("soundType", type));
            Changer(SoundVolumeChanger.SoundType.BGM).ChangeVolume(false);
            Changer(SoundVolumeChanger.SoundType.SE).SetVolume(0.5f);
            Changer(SoundVolumeChanger.SoundType.Voice).ChangeVolume(true);
            Assert.Equal((0f, 0.5f, 1f), (BGMPlayer.Instance.MasterVolume, SEPlayer.Instance.SEMasterVolume, SEPlayer.Instance.VoiceMasterVolume));
        }
    }
}
