/*
 * Shows how many loaded objects of several kinds Unity holds, recounting them with
 * Resources.FindObjectsOfTypeAll at most once a second and drawing the cached counts as black
 * labels on every OnGUI call.
 */
using UnityEngine;

public class DetectLeaks : MonoBehaviour {
    float tm;
    int all, tex, aud, mesh, mat, go, comp;

    void Start() {
        // Starting the timer here keeps every count at zero until the first second has passed.
        tm = Time.time;
    }

    void OnGUI() {
        if (Time.time - tm > 1) {
            tm = Time.time;

            all = Resources.FindObjectsOfTypeAll(typeof(Object)).Length;
            tex = Resources.FindObjectsOfTypeAll(typeof(Texture)).Length;
            aud = Resources.FindObjectsOfTypeAll(typeof(AudioClip)).Length;
            mesh = Resources.FindObjectsOfTypeAll(typeof(Mesh)).Length;
            mat = Resources.FindObjectsOfTypeAll(typeof(Material)).Length;
            go = Resources.FindObjectsOfTypeAll(typeof(GameObject)).Length;
            comp = Resources.FindObjectsOfTypeAll(typeof(Component)).Length;
        }

        GUI.color = new Color(0, 0, 0);

        GUILayout.Label("All " + all);
        GUILayout.Label("Textures " + tex);
        GUILayout.Label("AudioClips " + aud);
        GUILayout.Label("Meshes " + mesh);
        GUILayout.Label("Materials " + mat);
        GUILayout.Label("GameObjects " + go);
        GUILayout.Label("Components " + comp);
    }
}
