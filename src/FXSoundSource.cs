using UnityEngine;

/// <summary>
/// Registers itself as an effects sound source for its lifetime so effects volume changes reach it.
/// </summary>
public class FXSoundSource : SoundSource
{

    private void Start()
    {        
        addToFXSources();
    }

    private void OnDestroy()
    {
        removeFromFXSources();
    }

    // Update is called once per frame
    void Update()
    {
       	
    }
}
