/*
 * Builds a small FPS overlay panel under the UIRoot and returns its FPSView. The view's fps label
 * and version label are placed at the lower left of the display, and the panel gets the NGUI layer
 * and the shared fade tween.
 */
using Minotia.View;
using UnityEngine;

public class CreateFpsPanel {
    static FPSView fpsView;

    public static FPSView CreateFPS() {
        UIRoot uiRoot = Object.FindObjectOfType<UIRoot>();
        GameObject panel = new GameObject("FPS_Panel");
        panel.transform.ReparentAndReset(uiRoot.transform);
        // Depth 51 draws this panel above the alert panel, which uses 50.
        panel.AddComponent<UIPanel>().depth = 51;
        Rigidbody rigidBody = panel.AddComponent<Rigidbody>();
        rigidBody.isKinematic = true;
        rigidBody.useGravity = false;
        fpsView = panel.AddComponent<FPSView>();
        GameObject bodyLabelGo = new GameObject("fps_Label");
        bodyLabelGo.transform.ReparentAndReset(panel.transform);
        UILabel bodyLabel = bodyLabelGo.AddComponent<UILabel>();
        bodyLabel.fontSize = 32;
        bodyLabel.depth = 2;
        bodyLabel.text = "Placeholder text...";
        bodyLabel.trueTypeFont = (Font)Resources.GetBuiltinResource(typeof(Font), "Arial.ttf");
        bodyLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
        fpsView.fpsLabel = bodyLabel;
        fpsView.versionLabel = CreateVersionLabel(panel);
        NGUIDisplaySize.CalculateSize();
        float width = NGUIDisplaySize.width / 2;
        float height = NGUIDisplaySize.height / 2;
        // The offsets are measured from the centre using half the display size. For a 1920×1080
        // display, x = −960 + 192 = −768 and y = −540 + 54 = −486. The version label gets y =
        // −432, just above the fps label.
        bodyLabelGo.transform.localPosition = new Vector3(-width + width / 5, -height + height / 10);
        fpsView.versionLabel.transform.localPosition = new Vector3(-width + width / 5, -height + height / 5);
        Layers.SetLayerRecursively(panel, Layers.NGUI);
        DynamicView.SetTween(panel);
        return fpsView;
    }

    static UILabel CreateVersionLabel(GameObject panel) {
        GameObject labelGo = new GameObject("version_Label");
        labelGo.transform.ReparentAndReset(panel.transform);
        UILabel bodyLabel = labelGo.AddComponent<UILabel>();
        bodyLabel.fontSize = 32;
        bodyLabel.depth = 2;
        bodyLabel.text = "1.0";
        bodyLabel.trueTypeFont = (Font)Resources.GetBuiltinResource(typeof(Font), "Arial.ttf");
        bodyLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
        return bodyLabel;
    }
}
