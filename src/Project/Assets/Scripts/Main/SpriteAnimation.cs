/*
 * Plays a ping-pong sprite loop. Start loads Game/{prefix}_{spriteIndex}_{i} for each i below
 * spriteCount and skips sprites that fail to load. Update advances one frame each time more than
 * animInterval has passed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class SpriteAnimation : MonoBehaviour
{
	public string prefix = "Trap";
	public int spriteIndex = 0;
	public int spriteCount = 3;
	public float animInterval = 0.05f;
	
	SpriteRenderer spriteRenderer;
	float playTime;
	List<Sprite> spriteList = new List<Sprite>();
	int currentIndex = 0;
	bool isPlus = true;
	
	void Start()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
		
		for (int i = 0; i < spriteCount; i++)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("Game/{0}_{1}_{2}", prefix, spriteIndex, i);
			Sprite sp = Factory.CreateSprite(sb.ToString());
			if (sp != null)
			{
				spriteList.Add(sp);
			}
		}
		SetSprite();
	}
	
	void SetSprite()
	{
		spriteRenderer.sprite = spriteList[currentIndex];
		
		if (isPlus)
		{
			currentIndex++;
			if (currentIndex == spriteList.Count)
			{
				// At the end the index steps back to the second-to-last sprite. For example, 3
				// sprites play 0,1,2,1,0,1,2; with a single sprite the index stays 0.
				currentIndex = spriteList.Count > 1 ? spriteList.Count - 2 : 0;
				isPlus = false;
			}
		}
		else
		{
			currentIndex--;
			if (currentIndex < 0)
			{
				currentIndex = spriteList.Count > 1 ? 1 : 0;
				isPlus = true;
			}
		}
	}
	
	void Update()
	{
		if (spriteRenderer == null) return;
		
		playTime += Time.deltaTime;
		if (playTime > animInterval)
		{
			playTime = 0.0f;
			SetSprite();
		}
	}
}
