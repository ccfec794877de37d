/*
 * Draws a column of Unity immediate-mode GUI buttons that show the app ID and call static sign-in
 * and contacts methods on LLGoogleManager when clicked. Layout is recomputed from the current
 * screen size on every OnGUI call.
 */
using UnityEngine;

public class TestGoogle : MonoBehaviour {
    // Button UI
    void OnGUI()
    {
        // Sizes are screen fractions: row n starts at (0.05 + 0.08·n)·height, so row 4 on a
        // 1000px-tall screen starts at 370px.
        float startX = 0.10f;
        float startY = 0.05f;
        float spacing = 0.08f;
        float width = 0.8f;
        float height = 0.06f;

        // Sets the shared skin's font to 3.5% of screen height (35 for 1000px), affecting every
        // button drawn after it.
        GUI.skin.button.fontSize = (int)(0.035f * Screen.height);

        var rect = new Rect(startX * Screen.width, (startY + spacing * 2) * Screen.height, width * Screen.width, height * Screen.height);
        // The click result is ignored, so this button only displays the app ID.
        GUI.Button(rect, "KEY = "+LLGoogleSettings.AppID());

        rect = new Rect(startX * Screen.width, (startY + spacing * 4) * Screen.height, width * Screen.width, height * Screen.height);
        // Rows 3 is skipped, leaving a gap; GUI.Button returns true only on the click event, so
        // each handler runs once per click.
        if (GUI.Button(rect, "Initialize"))
        {
            LLGoogleManager.InitializeSignIn();
        }

        rect = new Rect(startX * Screen.width, (startY + spacing * 5) * Screen.height, width * Screen.width, height * Screen.height);
        if (GUI.Button(rect, "Advanced Basic Profile (Defaults to |YES|)"))
        {
            LLGoogleManager.AdvancedBasicProfile();
        }

        rect = new Rect(startX * Screen.width, (startY + spacing * 6) * Screen.height, width * Screen.width, height * Screen.height);
        if (GUI.Button(rect, "Sign In"))
        {
            LLGoogleManager.SignIn();
        }

        rect = new Rect(startX * Screen.width, (startY + spacing * 7) * Screen.height, width * Screen.width, height * Screen.height);
        if (GUI.Button(rect, "Sign Out"))
        {
            LLGoogleManager.SignOut();
        }

        rect = new Rect(startX * Screen.width, (startY + spacing * 8) * Screen.height, width * Screen.width, height * Screen.height);
        if (GUI.Button(rect, "Disconnect"))
        {
            LLGoogleManager.Disconnect();
        }

        rect = new Rect(startX * Screen.width, (startY + spacing * 9) * Screen.height, width * Screen.width, height * Screen.height);
        if (GUI.Button(rect, "Get Contacts"))
        {
            LLGoogleManager.GetUserContacts();
        }
    }
}
