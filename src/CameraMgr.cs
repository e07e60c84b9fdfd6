/*
 * Moves the main camera to the player plus an offset every frame, then adds a random shake.
 * ShakePlay sets a delay, a duration and a strength that count down on the "Game" clock.
 */
using UnityEngine;

public class CameraMgr : SingletonMono<CameraMgr>
{
	float m_shakeStartTime;
	float m_shakeLifeTime;
	float m_shakeAmount;
	
	Player m_player;
	Vector3 m_cameraOffset = Vector3.zero;
	public Vector3 CameraOffset
	{
		set { m_cameraOffset = value; }
	}
	
    /// <summary>
    /// startTime is a delay before shaking begins, and lifeTime is how long the shake lasts once it
    /// has started.
    /// </summary>
    public void ShakePlay(float startTime, float lifeTime, float amount)
    {
		m_shakeStartTime = startTime;
		m_shakeLifeTime = lifeTime;
		m_shakeAmount = amount;
	}
	
	public void ShakeStop()
	{
		m_shakeAmount = 0;
	}
	
    void Start ()
    {
	}
	
	public void SetPlayer(Player player)
	{
		m_player = player;
	}
	
    void Update () 
    {
		if(m_player == null)
			return;
			
		// Resetting the position every frame stops shake offsets from building up.
		Camera.main.transform.position = m_player.transform.position + m_cameraOffset;
        UpdateShake();
    }

    void UpdateShake()
    {
        // A zero strength means no shake, which is how ShakeStop ends it.
        if (m_shakeAmount > 0)
        {
            float deltaTime = Singleton<TimeMgr>.Instance.GetDeltaTime("Game");
            float timeScale = Singleton<TimeMgr>.Instance.GetTimeScale("Game");
				
            if (m_shakeStartTime > 0)
                m_shakeStartTime -= deltaTime;

            if (m_shakeStartTime <= 0)
            {
                if (m_shakeLifeTime > 0)
                {
                    m_shakeLifeTime -= deltaTime;
                    // Scaling by timeScale means the camera does not shake while the game's time
                    // scale is zero.
                    Camera.main.transform.position += Random.insideUnitSphere * m_shakeAmount * timeScale;
                }
                else
                {
                    ShakeStop();
                }
            }
        }
    }
}
