/*
 * Builds a modal alert UI at runtime under the scene's UIRoot and returns the AlertView that
 * controls it. The panel holds a dimming full-screen blocker, a loading box with a spinning icon,
 * and an alert box with OK, Yes and No buttons. CreateAlert() first stores the new AlertView in
 * the static alertView field, and only then calls the two builders, because both write their
 * labels and buttons into that field. After every child exists, the whole tree is moved to the
 * NGUI layer and given the fade-in tween from DynamicView.SetTween.
 */
using Minotia.View;
using UnityEngine;

public class CreateAlertPanel : DynamicView {
    /// <summary>
    /// Shared by the builders below. Each CreateAlert() call overwrites it with the newest panel's
    /// view, and the button handlers stay bound to the instance that was current when they were
    /// wired.
    /// </summary>
    static AlertView alertView;

    public static AlertView CreateAlert() {
        // FindObjectOfType returns null when the scene has no UIRoot, and the next line then
        // throws on uiRoot.transform.
        UIRoot uiRoot = Object.FindObjectOfType<UIRoot>();
        GameObject panel = new GameObject("Alert_Panel");
        panel.transform.ReparentAndReset(uiRoot.transform);
        // Depth 50 puts this panel below the FPS panel, which uses 51, so the FPS readout draws on
        // top of alerts.
        panel.AddComponent<UIPanel>().depth = 50;
        // The Rigidbody is kinematic with gravity off, so the physics engine never moves the panel
        // even though its children carry colliders.
        Rigidbody rigidBody = panel.AddComponent<Rigidbody>();
        rigidBody.isKinematic = true;
        rigidBody.useGravity = false;
        alertView = panel.AddComponent<AlertView>();
        // This full-screen trigger collider is what NGUI's raycasts hit first, so it absorbs
        // touches meant for widgets behind the alert.
        GameObject go = new GameObject("Blocking_Texture", typeof(BoxCollider));
        go.GetComponent<Collider>().isTrigger = true;
        go.transform.ReparentAndReset(panel.transform);
        UITexture tex = go.AddComponent<UITexture>();
        // CalculateSize has to run before width and height are read, because those static values
        // are filled by it.
        NGUIDisplaySize.CalculateSize();
        float width = NGUIDisplaySize.width;
        float height = NGUIDisplaySize.height;
        go.transform.localScale = new Vector3(width, height);
        tex.mainTexture = Resources.Load("Framework/whiteFramework", typeof(Texture2D)) as Texture2D;
        // Black at alpha 50 of 255, roughly 20% opacity, only tints the scene behind the alert.
        tex.color = new Color32(0, 0, 0, 50);
        tex.autoResizeBoxCollider = true;
        // autoResizeBoxCollider is set first, then ResizeCollider fits the collider to the
        // texture's current size at once.
        tex.ResizeCollider();
        // Both builders must run after alertView is assigned, because they store their widgets
        // into it.
        CreateLoading(panel);
        CreateAlert(panel);
        // The layer is set after all children are created, because children added later would keep
        // the default layer.
        Layers.SetLayerRecursively(panel, Layers.NGUI);
        SetTween(panel);
        return alertView;
    }

    /// <summary>
    /// Builds the loading box: a 350×50 body label at the panel centre, a rounded background around
    /// it, a title above it and a spinning icon below it. It stores the body and title labels on
    /// alertView.
    /// </summary>
    static void CreateLoading(GameObject panel) {
        GameObject loadingLabelGo = new GameObject("LoadingBody_Label");
        loadingLabelGo.transform.ReparentAndReset(panel.transform);
        UILabel loadingLabel = loadingLabelGo.AddComponent<UILabel>();
        loadingLabel.fontSize = 32;
        loadingLabel.color = new Color32(44, 62, 80, 255);
        loadingLabel.depth = 2;
        loadingLabel.SetRect(0, 0, 350, 50);
        loadingLabelGo.transform.ReparentAndReset(panel.transform);
        loadingLabel.text = "Placeholder text...";
        loadingLabel.trueTypeFont = (Font)Resources.GetBuiltinResource(typeof(Font), "Arial.ttf");
        // ResizeHeight lets the label grow taller with longer text, and the anchored background
        // and title follow its edges.
        loadingLabel.overflowMethod = UILabel.Overflow.ResizeHeight;
        alertView.LoadingBodyLabel = loadingLabel;
        GameObject tex = new GameObject("Box_Texture", typeof(BoxCollider));
        tex.GetComponent<Collider>().isTrigger = true;
        tex.transform.ReparentAndReset(loadingLabelGo.transform);
        UITexture texture = tex.AddComponent<UITexture>();
        // SetAnchor takes the offsets in the order left, bottom, right, top. For the 350×50 label,
        // the background becomes 380 wide (15 px more on each side) and 285 tall (120 px below
        // plus 115 px above).
        texture.SetAnchor(loadingLabelGo, -15, -120, 15, 115);
        texture.mainTexture = Resources.Load("Framework/whiteCircleFramework", typeof(Texture2D)) as Texture2D;
        texture.color = new Color32(236, 240, 241, 255);
        texture.depth = 1;
        // Sliced drawing with a 16 px border keeps the rounded corners undistorted when the
        // texture is stretched.
        texture.border = new Vector4(16, 16, 16, 16);
        texture.type = UIBasicSprite.Type.Sliced;
        GameObject titleLabelGo = new GameObject("LoadingTitle_Label");
        titleLabelGo.transform.ReparentAndReset(loadingLabelGo.transform);
        UILabel titleLabel = titleLabelGo.AddComponent<UILabel>();
        titleLabel.SetAnchor(loadingLabelGo, -20, 20, 20, 100);
        // This overrides the bottom anchor set just above so it sits 20 px above the label's top
        // edge. The title therefore spans from 20 to 100 px above the label, inside the
        // background's 115 px top margin.
        titleLabel.bottomAnchor.Set(loadingLabelGo.transform, 1f, 20);
        titleLabel.fontSize = 50;
        titleLabel.depth = 2;
        titleLabel.text = "Title";
        titleLabel.trueTypeFont = (Font)Resources.GetBuiltinResource(typeof(Font), "Arial.ttf");
        titleLabel.color = new Color32(44, 62, 80, 255);
        alertView.LoadingTitleLabel = titleLabel;
        GameObject loadingGo = new GameObject("loadingIcon_Texture", typeof(BoxCollider));
        loadingGo.GetComponent<Collider>().isTrigger = true;
        loadingGo.transform.ReparentAndReset(loadingLabelGo.transform);
        loadingGo.transform.localPosition = Vector3.zero;
        UITexture loadingTexture = loadingGo.AddComponent<UITexture>();
        loadingTexture.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
        loadingTexture.aspectRatio = 1;
        // The icon spans the label centre ±50 px, so it is 100 wide. Vertically it sits between 10
        // and 100 px below the label's bottom, inside the background's 120 px bottom margin.
        loadingTexture.leftAnchor.Set(loadingLabelGo.transform, 0.5f, -50);
        loadingTexture.rightAnchor.Set(loadingLabelGo.transform, 0.5f, 50);
        loadingTexture.bottomAnchor.Set(loadingLabelGo.transform, 0, -100);
        loadingTexture.topAnchor.Set(loadingLabelGo.transform, 0, -10);
        loadingTexture.mainTexture = Resources.Load("Framework/loadingFramework", typeof(Texture2D)) as Texture2D;
        loadingTexture.depth = 2;

        // The tween rotates from the default zero to −360° on z every 3 seconds, and Loop restarts
        // it each time, giving a continuous spin.
        TweenRotation loadingIconTween = loadingGo.AddComponent<TweenRotation>();
        loadingIconTween.duration = 3;
        loadingIconTween.to = new Vector3(0f, 0f, -360f);
        loadingIconTween.style = UITweener.Style.Loop;
    }

    /// <summary>
    /// Builds the alert box in the same way as the loading box, then adds OK, Yes and No buttons
    /// with their captions. It stores the body label, the title and the three buttons on alertView,
    /// and routes each button's click to the matching AlertView handler.
    /// </summary>
    static void CreateAlert(GameObject panel) {
        GameObject alertLabelGo = new GameObject("AlertBody_Label");
        alertLabelGo.transform.ReparentAndReset(panel.transform);
        UILabel alertLabel = alertLabelGo.AddComponent<UILabel>();
        alertLabel.fontSize = 32;
        alertLabel.color = new Color32(44, 62, 80, 255);
        alertLabel.depth = 2;
        alertLabel.SetRect(0, 0, 350, 50);
        alertLabelGo.transform.ReparentAndReset(panel.transform);
        alertLabel.text = "Placeholder text...";
        alertLabel.trueTypeFont = (Font)Resources.GetBuiltinResource(typeof(Font), "Arial.ttf");
        alertLabel.overflowMethod = UILabel.Overflow.ResizeHeight;
        alertView.AlertBodyLabel = alertLabel;

        GameObject tex = new GameObject("Box_Texture", typeof(BoxCollider));
        tex.GetComponent<Collider>().isTrigger = true;
        tex.transform.ReparentAndReset(alertLabelGo.transform);
        UITexture texture = tex.AddComponent<UITexture>();
        texture.SetAnchor(alertLabelGo, -15, -120, 15, 115);
        texture.mainTexture = Resources.Load("Framework/whiteCircleFramework", typeof(Texture2D)) as Texture2D;
        texture.color = new Color32(236, 240, 241, 255);
        texture.depth = 1;
        texture.border = new Vector4(16, 16, 16, 16);
        texture.type = UIBasicSprite.Type.Sliced;

        GameObject titleLabelGo = new GameObject("AlertTitle_Label");
        titleLabelGo.transform.ReparentAndReset(alertLabelGo.transform);
        UILabel titleLabel = titleLabelGo.AddComponent<UILabel>();
        titleLabel.SetAnchor(alertLabelGo, -20, 20, 20, 100);
        titleLabel.bottomAnchor.Set(alertLabelGo.transform, 1f, 20);
        titleLabel.fontSize = 50;
        titleLabel.depth = 2;
        titleLabel.text = "Title";
        titleLabel.trueTypeFont = (Font)Resources.GetBuiltinResource(typeof(Font), "Arial.ttf");
        titleLabel.color = new Color32(44, 62, 80, 255);
        alertView.AlertTitleLabel = titleLabel;

        GameObject closeGo = new GameObject("Close_Texture", typeof(BoxCollider));
        closeGo.GetComponent<Collider>().isTrigger = true;
        closeGo.transform.ReparentAndReset(alertLabelGo.transform);
        UITexture closeTexture = closeGo.AddComponent<UITexture>();
        closeTexture.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
        closeTexture.aspectRatio = 2;
        // The OK button spans from 65 px left to 56 px right of the label centre, which is 121 px
        // wide.
        closeTexture.leftAnchor.Set(alertLabelGo.transform, 0.5f, -65);
        closeTexture.rightAnchor.Set(alertLabelGo.transform, 0.5f, 56);
        closeTexture.bottomAnchor.Set(alertLabelGo.transform, 0, -60);
        closeTexture.topAnchor.Set(alertLabelGo.transform, 0, -55);
        closeTexture.mainTexture = Resources.Load("Framework/whiteCircleFramework", typeof(Texture2D)) as Texture2D;
        closeTexture.color = new Color32(189, 195, 199, 255);
        closeTexture.depth = 2;
        closeTexture.border = new Vector4(16, 16, 16, 16);
        closeTexture.type = UIBasicSprite.Type.Sliced;
        UIButton closeBtn = closeGo.AddComponent<UIButton>();
        closeGo.AddComponent<BoxCollider>();
        closeBtn.hover = Color.white;
        closeBtn.pressed = new Color32(117, 132, 133, 255);
        closeTexture.autoResizeBoxCollider = true;
        alertView.Close_Texture = closeBtn;
        // The click handler is bound to the alertView instance that exists now.
        closeBtn.onClick.Add(new EventDelegate(alertView.HandleClose_TextureClicked));
        closeTexture.ResizeCollider();

        GameObject closeLabelGo = new GameObject("Close_Label");
        closeLabelGo.transform.ReparentAndReset(closeGo.transform);
        UILabel closeLabel = closeLabelGo.AddComponent<UILabel>();
        // The caption is inset 5 px on the left and right, 10 px at the bottom and 15 px at the
        // top of the button.
        closeLabel.SetAnchor(closeGo, 5, 10, -5, -15);
        closeLabel.fontSize = 50;
        closeLabel.depth = 3;
        closeLabel.text = "OK";
        closeLabel.trueTypeFont = (Font)Resources.GetBuiltinResource(typeof(Font), "Arial.ttf");
        closeLabel.color = new Color32(44, 62, 80, 255);

        GameObject yesGo = new GameObject("Yes_Texture", typeof(BoxCollider));
        yesGo.GetComponent<Collider>().isTrigger = true;
        yesGo.transform.ReparentAndReset(alertLabelGo.transform);
        UITexture yesTexture = yesGo.AddComponent<UITexture>();
        yesTexture.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
        yesTexture.aspectRatio = 2;
        // The Yes button spans from the label's left edge + 39 to its centre − 15. With the 350 px
        // label that is 39 to 160, so 121 px wide, the same as OK.
        yesTexture.leftAnchor.Set(alertLabelGo.transform, 0, 39);
        yesTexture.rightAnchor.Set(alertLabelGo.transform, 0.5f, -15);
        yesTexture.bottomAnchor.Set(alertLabelGo.transform, 0, -60);
        yesTexture.topAnchor.Set(alertLabelGo.transform, 0, -55);
        yesTexture.mainTexture = Resources.Load("Framework/whiteCircleFramework", typeof(Texture2D)) as Texture2D;
        yesTexture.color = new Color32(46, 204, 113, 255);
        yesTexture.depth = 2;
        yesTexture.border = new Vector4(16, 16, 16, 16);
        yesTexture.type = UIBasicSprite.Type.Sliced;
        UIButton yesBtn = yesGo.AddComponent<UIButton>();
        yesGo.AddComponent<BoxCollider>();
        yesBtn.hover = new Color32(33, 246, 123, 255);
        yesBtn.pressed = new Color32(25, 110, 50, 255);
        yesTexture.autoResizeBoxCollider = true;
        alertView.Yes_Texture = yesBtn;
        yesBtn.onClick.Add(new EventDelegate(alertView.HandleYes_TextureClicked));
        yesTexture.ResizeCollider();

        GameObject yesLabelGo = new GameObject("Yes_Label");
        yesLabelGo.transform.ReparentAndReset(yesGo.transform);
        UILabel yesLabel = yesLabelGo.AddComponent<UILabel>();
        yesLabel.SetAnchor(yesGo, 5, 10, -5, -15);
        yesLabel.fontSize = 50;
        yesLabel.depth = 3;
        yesLabel.text = "Yes";
        yesLabel.trueTypeFont = (Font)Resources.GetBuiltinResource(typeof(Font), "Arial.ttf");
        yesLabel.color = new Color32(0, 0, 0, 180);

        GameObject noGo = new GameObject("No_Texture", typeof(BoxCollider));
        noGo.GetComponent<Collider>().isTrigger = true;
        noGo.transform.ReparentAndReset(alertLabelGo.transform);
        UITexture noTexture = noGo.AddComponent<UITexture>();
        noTexture.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
        noTexture.aspectRatio = 2;
        // The No button mirrors Yes: from centre + 15 to right − 39, which is 190 to 311 for a 350
        // px label. That leaves a 30 px gap between Yes and No.
        noTexture.leftAnchor.Set(alertLabelGo.transform, 0.5f, 15);
        noTexture.rightAnchor.Set(alertLabelGo.transform, 1, -39);
        noTexture.bottomAnchor.Set(alertLabelGo.transform, 0, -60);
        noTexture.topAnchor.Set(alertLabelGo.transform, 0, -55);
        noTexture.mainTexture = Resources.Load("Framework/whiteCircleFramework", typeof(Texture2D)) as Texture2D;
        noTexture.color = new Color32(231, 76, 60, 255);
        noTexture.depth = 2;
        noTexture.border = new Vector4(16, 16, 16, 16);
        noTexture.type = UIBasicSprite.Type.Sliced;
        UIButton noBtn = noGo.AddComponent<UIButton>();
        noGo.AddComponent<BoxCollider>();
        noBtn.hover = new Color32(255, 61, 41, 255);
        noBtn.pressed = new Color32(144, 36, 24, 255);
        noTexture.autoResizeBoxCollider = true;
        alertView.No_Texture = noBtn;
        noBtn.onClick.Add(new EventDelegate(alertView.HandleNo_TextureClicked));
        noTexture.ResizeCollider();

        GameObject noLabelGo = new GameObject("No_Label");
        noLabelGo.transform.ReparentAndReset(noGo.transform);
        UILabel noLabel = noLabelGo.AddComponent<UILabel>();
        noLabel.SetAnchor(noGo, 5, 10, -5, -15);
        noLabel.fontSize = 50;
        noLabel.depth = 3;
        noLabel.text = "No";
        noLabel.trueTypeFont = (Font)Resources.GetBuiltinResource(typeof(Font), "Arial.ttf");
        noLabel.color = new Color32(0, 0, 0, 180);
    }
}
