/*
 * Keeps a stack of open menu panels and popups and moves between them. Opening a panel closes the
 * panel on top and pushes the new one. Opening a popup pushes it while the panel underneath stays
 * open. Escape and BackToPreviousMenu pop the top entry, reopen the panel below when a panel was
 * popped, and offer the quit popup when only a non-start menu is left. Every change clears the UI
 * selection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class MenuManager : MonoBehaviour
{
    [SerializeField] private GameObject startMenu;
    [SerializeField] private GameObject defaultMenu;
    [SerializeField] private GameObject quitPopup;

    /// <summary>
    /// Static, so it survives scene reloads: the start menu is shown only on the first Start in the
    /// process, and the default menu after that.
    /// </summary>
    private static bool isStarted;

    private void Start() {
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;

        if (!isStarted)
        {
            OpenMenu(startMenu);
            isStarted = true;
        }
        else
        {
            OpenMenu(defaultMenu);
        }
    }

    private void Update() {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (openMenuStack.Count > 0)
            {
                // A panel runs its escape events and goes back only if autoBackToPreviousMenu is
                // set; a top entry without a MenuPanel, such as a popup, always goes back.
                MenuPanel menu = openMenuStack[openMenuStack.Count - 1].GetComponent<MenuPanel>();
                if(menu != null) {
                    menu.EscapeEvents();

                    if(menu.autoBackToPreviousMenu) {
                        BackToPreviousMenu();
                        return;
                    }
                }
                else
                {
                    BackToPreviousMenu();
                    return;
                }
            }
        }
    }

    /// <summary>
    /// The last element is the menu currently shown; panels below it were closed when covered,
    /// except a panel covered only by a popup.
    /// </summary>
    private List<GameObject> openMenuStack = new List<GameObject>();

    public void OpenMenu(GameObject _menu)
    {
        if(openMenuStack.Count > 0)
        {
            MenuPanel menu = openMenuStack[openMenuStack.Count - 1].GetComponent<MenuPanel>();
            if (menu != null)
            {
                menu.CloseMenu();
            }
        }

        openMenuStack.Add(_menu);

        MenuPanel menuToOpen = _menu.GetComponent<MenuPanel>();
        if (menuToOpen != null)
        {
            menuToOpen.OpenMenu();
        }

        EventSystem.current.SetSelectedGameObject(null);
    }

    public void OpenMenuRemovePrevFromStack(GameObject _menu) {
        if (openMenuStack.Count > 0)
        {
            MenuPanel menu = openMenuStack[openMenuStack.Count - 1].GetComponent<MenuPanel>();
            if (menu != null)
            {
                menu.CloseMenu();
            }
            // Replaces the top entry instead of stacking on it, so going back skips the replaced
            // menu.
            openMenuStack.RemoveAt(openMenuStack.Count - 1);
        }

        openMenuStack.Add(_menu);

        MenuPanel menuToOpen = _menu.GetComponent<MenuPanel>();
        if (menuToOpen != null)
        {
            menuToOpen.OpenMenu();
        }

        EventSystem.current.SetSelectedGameObject(null);
    }

    public void OpenPopup(GameObject _popup)
    {
        openMenuStack.Add(_popup);

        MenuPopup menuToOpen = _popup.GetComponent<MenuPopup>();
        menuToOpen.OpenPopup();

        EventSystem.current.SetSelectedGameObject(null);
    }

    private void OpenPreviousMenu(GameObject _menu)
    {
        if (openMenuStack.Count > 0)
        {
            MenuPanel menu = openMenuStack[openMenuStack.Count - 1].GetComponent<MenuPanel>();
            if (menu != null)
            {
                menu.CloseMenu();
            }
        }

        MenuPanel menuToOpen = _menu.GetComponent<MenuPanel>();
        if (menuToOpen != null)
        {
            menuToOpen.OpenMenu();
        }

        EventSystem.current.SetSelectedGameObject(null);
    }

    private void ClosePopup(GameObject _popup) {

        if (openMenuStack.Count > 0)
        {
            MenuPopup menu = _popup.GetComponent<MenuPopup>();
            if (menu != null)
            {
                menu.ClosePopup();
            }
        }

        EventSystem.current.SetSelectedGameObject(null);
    }

    public void BackToPreviousMenu()
    {
        if (openMenuStack.Count > 1)
        {
            if (openMenuStack[openMenuStack.Count - 1].GetComponent<MenuPanel>() != null)
            {
                // The previous menu is opened before the pop because OpenPreviousMenu closes
                // whatever is still on top of the stack.
                OpenPreviousMenu(openMenuStack[openMenuStack.Count - 2]);
                openMenuStack.RemoveAt(openMenuStack.Count - 1);
            }
            else
            {
                GameObject popupToClose = openMenuStack[openMenuStack.Count - 1];
                openMenuStack.RemoveAt(openMenuStack.Count - 1);
                // Nothing is reopened here, because the panel under a popup was never closed.
                ClosePopup(popupToClose);
            }
        }
        else if(openMenuStack.Count > 0 && openMenuStack[0] != startMenu) {
            // For example, going back from [default, options] gives [default]; another back pushes
            // the quit popup, giving [default, quitPopup]; a third back pops it again.
            OpenPopup(quitPopup);
        }
    }
}
