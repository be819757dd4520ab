using UnityEngine;

public static partial class Help
{
    /// <summary>
    /// Size of a reputation cross in the faction reports
    /// </summary>
    public static Vector2 ReportCrossSize
    {
        // A new value on every read, fixed at 32 by 32.
        get { return new Vector2(32, 32); }
    }

    /// <summary>
    /// Red popup with white texts (revolution and war popups)
    /// </summary>
    public static void ApplyRedBackground(PopupDialog dialog)
    {
        dialog.Back.Color = Palette.Rate;
        dialog.Title.Color = Color.white;
        dialog.Text.Color = Color.white;
        // The close button is optional; without it, only the back, title and text are recoloured.
        if (dialog.CloseButton != null)
        {
            dialog.CloseButton.NormalColor = Color.white;
            dialog.CloseButton.Color = Color.white;
        }
    }

    /// <summary>
    /// Open the studio's Facebook page
    /// </summary>
    public static void OpenIxlariaFbPage()
    {
        Application.OpenURL("https://www.facebook.com/ixlaria");
    }
}
