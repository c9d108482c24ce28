using UnityEngine;

/// <summary>
/// Sits on the main camera and follows the map's content panel. It inverts the mapping of
/// MapSelectionController.GoToBtn, so the button scrolled to ends up centred.
/// </summary>
public class CameraMovement : MonoBehaviour
{
    public RectTransform mapContentPanel;

    public void CameraPosUpdate()
    {
        Vector3 position = transform.position;
        transform.position = new Vector3(position.x, (4050f - mapContentPanel.anchoredPosition.y) * 0.0099753095f, position.z);
    }
}
