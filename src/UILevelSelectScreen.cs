using UnityEngine;
using Minotia.View;


/// <summary>
/// Screen with no behaviour of its own beyond MinotiaView.
/// </summary>
public class UILevelSelectScreen : MinotiaView {
}
