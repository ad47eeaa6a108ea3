/*
 * Shows a localized quit confirmation when Escape is released, and quits the application if the
 * player answers YES.
 */
using UnityEngine;

public class AndroidBackButtonHandler : MonoBehaviour {
  private AndroidDialog dialog;

  private void Update() {
    if (Input.GetKeyUp(KeyCode.Escape)) {
      var title = Localization.Get("Quit_Title");
      var message = Localization.Get("Quit_Message");
      var yes = Localization.Get("Quit_Yes");
      var no = Localization.Get("Quit_No");

      // The null check stops repeated Escape presses from stacking dialogs; OnDialogClose clears
      // the field so the next press opens a new one.
      if (dialog == null) {
        dialog = AndroidDialog.Create(title, message, yes, no);
        dialog.ActionComplete += OnDialogClose;
      }
    }
  }

  private void OnDialogClose(AndroidDialogResult result) {
    if (result == AndroidDialogResult.YES) {
      Application.Quit();
    }

    dialog.ActionComplete -= OnDialogClose;
    Destroy(dialog);
    dialog = null;
  }
}
