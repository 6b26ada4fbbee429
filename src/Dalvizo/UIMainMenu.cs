/*
 * Navigation controller for the menus. Each time the object is enabled it pushes the main menu
 * view, and OpenLevelSelect and OpenInventorySelect push their views on top through PushView. The
 * SceneController field is filled by Zenject injection.
 */
using UnityEngine;
using Minotia.View;
using Minotia.Loaders;
using Minotia.Controller;
using Dalvizo;
using Zenject;

namespace Dalvizo {

    public class UIMainMenu : MinotiaNavigationController {
        private UIPanel startScreen;
        public MinotiaView mainMenu;
        public MinotiaView levelSelect;
        public MinotiaView inventorySelect;
        public MinotiaView storeScreen;

        [Inject]
        private SceneController scene;

        private void OnEnable() {

            OpenMainMenu();
        }

        public void OpenMainMenu() {
            PushView(mainMenu);
        }

        public void OpenLevelSelect() {
            PushView(levelSelect);
        }

        public void OpenInventorySelect() {
            PushView(inventorySelect);
        }
    }
}
