// The host's part of the Common scene's dialogs: the dialog prefabs that DialogManager instantiates (built in
// code, kept under an inactive holder as a prefab is kept out of the scene), and the menu texts of
// MenuMsgTextHolder, read from MenuMsgText.json (key -> text).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA.Host
{
    public static class Dialogs
    {
        /// <summary>Gives DialogManager its dialog prefabs (a CommonDialogSetter with header and body texts), its back panel and the parent the dialogs go under.</summary>
        public static void Install(DialogManager manager)
        {
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            prefabs.transform.SetParent(manager.transform, false);
            var canvas = Inspector.Create<Canvas>("DialogCanvas", manager.transform);
            var backPanel = Inspector.Create<Image>("BackPanel", canvas.transform).gameObject;
            backPanel.SetActive(false);
            manager.Set("commonDialog", Dialog("CommonDialog", prefabs.transform))
                   .Set("singleDialog", Dialog("SingleDialog", prefabs.transform))
                   .Set("okCloseDialog", Dialog("OkCloseDialog", prefabs.transform))
                   .Set("backPanel", backPanel)
                   .Set("parent", canvas.transform);
        }

        private static GameObject Dialog(string name, Transform holder)
        {
            return Inspector.Create<CommonDialogSetter>(name, holder, d => d
                .Set("header", Inspector.Create<Text>("Header", d.transform))
                .Set("body", Inspector.Create<Text>("Body", d.transform))).gameObject;
        }

        /// <summary>The MenuMsgTextList asset with the texts of MenuMsgText.json.</summary>
        public static MenuMsgTextList MsgTexts()
        {
            var list = Inspector.Asset<MenuMsgTextList>("MenuMsgTextList");
            using (Stream json = typeof(Dialogs).Assembly.GetManifestResourceStream("MenuMsgText.json"))
            {
                foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, string>>(json))
                {
                    var text = Inspector.Asset<MenuMsgText>(pair.Key);
                    text.importName = pair.Key;
                    text.msgText = pair.Value;
                    list.list.Add(text);
                }
            }
            return list;
        }
    }
}
