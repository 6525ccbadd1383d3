// The host's part of the options window's scene (added over home): OptionWindow with its sliders, toggles, purchase
// mask and close button wired to its handlers as the inspector wires them, the sound switches (SoundVolumeChanger),
// the BGM it plays and the shop scene its prompt opens.
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA.Host
{
    public static class OptionScenes
    {
        public const string Option = "Option";
        public const string Shop = "Shop";

        /// <summary>Installs the builder of the options scene, which SceneSequencer.AddScene(Option) opens.</summary>
        public static void Install()
        {
            Scenes.Added(Option, () => Window());
        }

        public static OptionWindow Window()
        {
            return Inspector.Create<OptionWindow>("OptionWindow", null, w =>
            {
                Slider bgm = Slider("BGMSlider", w.transform, 0f, 1f), se = Slider("SESlider", w.transform, 0f, 1f);
                Slider voice = Slider("VoiceSlider", w.transform, 0f, 1f), speed = Slider("SpeedSlider", w.transform, 1f, 2f);
                Toggle off = Inspector.Create<Toggle>("SpecialOff", w.transform), on = Inspector.Create<Toggle>("SpecialOn", w.transform);
                Button mask = Inspector.Create<Button>("PurchaseMask", w.transform);
                w.Set("bgmSlider", bgm).Set("seSlider", se).Set("voiceSlider", voice).Set("speedSlider", speed)
                 .Set("purchaseToggle", new[] { off, on }).Set("purchaseMask", mask.gameObject)
                 .Set("bgmSliderHandleOff", Inspector.Create<Image>("BGMHandleOff", bgm.transform))
                 .Set("seSliderHandleOff", Inspector.Create<Image>("SEHandleOff", se.transform))
                 .Set("voiceSliderHandleOff", Inspector.Create<Image>("VoiceHandleOff", voice.transform))
                 .Set("speedSliderHandleOff", Inspector.Create<Image>("SpeedHandleOff", speed.transform));
                bgm.onValueChanged.AddListener(w.BGMValueChanged);
                se.onValueChanged.AddListener(w.SEValueChanged);
                voice.onValueChanged.AddListener(w.VoiceValueChanged);
                speed.onValueChanged.AddListener(w.SpeedValueChanged);
                // The two form one group: turning one on turns the other off, so "SpecialOff" turns the mode off through "SpecialOn".
                off.onValueChanged.AddListener(v => on.isOn = !v);
                on.onValueChanged.AddListener(v => off.isOn = !v);
                on.onValueChanged.AddListener(w.SpecialModeChanged);
                mask.onClick.AddListener(w.OnPurchaseMask);
                w.gameObject.AddComponent<ConditionedBGMPlayer>().Set("bgmFileName", "option").Set("conditionedBgmFileName", "option_special");
                var loader = w.gameObject.AddComponent<SimpleSceneLoader>().Set("sceneName", Shop);
                Scenes.Button("CloseButton", w.transform, loader.RemoveCurrentScene);
                // Each sound's switch: on is full volume, off is silent.
                foreach (SoundVolumeChanger.SoundType type in new[] { SoundVolumeChanger.SoundType.BGM, SoundVolumeChanger.SoundType.SE, SoundVolumeChanger.SoundType.Voice })
                    Inspector.Create<Toggle>(type + "Switch", w.transform, s =>
                    {
                        s.SetIsOnWithoutNotify(true);
                        s.onValueChanged.AddListener(s.gameObject.AddComponent<SoundVolumeChanger>().Set("soundType", type).ChangeVolume);
                    });
            });
        }

        private static Slider Slider(string name, Transform parent, float min, float max)
        {
            return Inspector.Create<Slider>(name, parent, s => { s.minValue = min; s.maxValue = max; s.SetValueWithoutNotify(min); });
        }
    }
}
