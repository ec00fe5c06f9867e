using UnityEngine;

[System.Serializable]
public class EffectObject
{
    public GameObject gameObject;
    public float killTimer = 1f;
    public string audioName = string.Empty;

    public void Spawn(Vector3 _position, Quaternion _rotation)
    {
        // If the game object is null exit
        if (gameObject == null || killTimer <= 0)
            return;

        // If there is an assigned audio name, play the audio
        if (audioName != string.Empty)
            AudioManager.Play(audioName, false);

        // The spawned copy is destroyed after killTimer seconds.
        Object.Destroy(Object.Instantiate(gameObject, _position, _rotation), killTimer);
    }
}
