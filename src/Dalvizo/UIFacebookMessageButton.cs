/*
 * Holds one item request for a message button. SetRequest stores the request, shows the given text
 * and renames the GameObject to the request id plus a fixed suffix. GetItemRequest returns the
 * stored request, which stays unset until SetRequest is called.
 */
using UnityEngine;
using Minotia;
using Minotia.Loaders;

namespace Dalvizo {
    public class UIFacebookMessageButton : MonoBehaviour {
        private const string DEFAULT_ITEM_NAME = "Message_Button";

        private ItemRequestData itemRequestData;

        [SerializeField]
        private UILabel requestTextLabel;
        [SerializeField]
        private UITexture requestProfileTexture;

        public void SetRequest(ItemRequestData data, string text) {
            gameObject.name = data.id + "_" + DEFAULT_ITEM_NAME;
            itemRequestData = data;
            requestTextLabel.text = text;
        }

        public ItemRequestData GetItemRequest() {
            return itemRequestData;
        }
    }
}
