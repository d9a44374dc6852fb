/*
 * Tints the player's skinned mesh and gun meshes toward a lightened ShadowColor while a ray from
 * the player's collider centre hits something within 20 units. Otherwise it tints them back toward
 * White. The colours blend over several frames instead of switching at once. The gun renderers and
 * collider are cached in Start, and the player mesh renderer on the first Update.
 */
using UnityEngine;

public class ShadowHandler : MonoBehaviour {
    public Vector3 RayDir;
    public Color ShadowColor;
    public Color White;
    public GameObject Player;
    public GameObject playerGun;

    private SkinnedMeshRenderer _playerMeshRenderer = null;
    private MeshRenderer[] _playerGunRenderers = null;
    private Collider _playerCollider = null;
    private int _layerMask = 0;
    private Color TempColor = new Color(1, 1, 1, 1);

    void Start() {
        _playerGunRenderers = playerGun.GetComponentsInChildren<MeshRenderer>();
        _playerCollider = GetComponent<Collider>();
        // Sets the bits for two layers and then inverts the mask, so the raycast hits every layer
        // except those two.
        _layerMask = 1 << LayerMask.NameToLayer("InvisibleCollider");
        _layerMask |= 1 << LayerMask.NameToLayer("Ignore Raycast");
        _layerMask = ~_layerMask;
    }

    void Update() {
        Vector3 EndPosition = _playerCollider.bounds.center + RayDir * 20.0f;

        if (_playerMeshRenderer == null) {
            _playerMeshRenderer = Player.GetComponent<SkinnedMeshRenderer>();
        }

        RaycastHit hitInfo;
        Vector3 investigatedPointOffset = new Vector3(0, 0.5f, 0);
        // The ray points from the collider centre to the raised end point, capped at 20 units.
        if (Physics.Raycast(_playerCollider.bounds.center, EndPosition + investigatedPointOffset - _playerCollider.bounds.center, out hitInfo, 20.0f, _layerMask)) {
            float distance = Vector3.Distance(_playerCollider.bounds.center, hitInfo.point);
            distance /= 15;
            distance = 0.4f;
            
            // Each channel is ShadowColor raised by 0.4, with alpha forced to 1. For example, a
            // ShadowColor of (0.2, 0.2, 0.2) gives (0.6, 0.6, 0.6, 1).
            TempColor = new Color(ShadowColor.r + distance, ShadowColor.g + distance, ShadowColor.b + distance, 1);
            // The factor Time.deltaTime * 10 is about 0.17 at 60 frames per second, so each frame
            // closes about a sixth of the gap. Reading material gives each renderer its own
            // material instance.
            _playerMeshRenderer.material.color = Vector4.Lerp(_playerMeshRenderer.material.color, TempColor, Time.deltaTime * 10);

            for (int i = 0; i < _playerGunRenderers.Length; i++) {
                _playerGunRenderers[i].material.color = Vector4.Lerp(_playerGunRenderers[i].material.color, TempColor, Time.deltaTime * 10);
            }
            Debug.DrawLine(_playerCollider.bounds.center, hitInfo.point, Color.green, 0.1f);
        }
        else {
            _playerMeshRenderer.material.color = Vector4.Lerp(_playerMeshRenderer.material.color, White, Time.deltaTime * 10);
            for (int j = 0; j < _playerGunRenderers.Length; j++) {
                _playerGunRenderers[j].material.color = Vector4.Lerp(_playerGunRenderers[j].material.color, White, Time.deltaTime * 10);
            }
        }
    }
}
