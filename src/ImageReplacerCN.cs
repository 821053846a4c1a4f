/*
 * Swaps each image's sprite for the sprite at the same index in replaceList, which must be at
 * least as long as imageList.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class ImageReplacerCN : MonoBehaviour {
	public Image[] imageList;
	public Sprite[] replaceList;
	
	public void replaceImage() {
		for (int i = 0; i < imageList.Length; ++i) {
			imageList[i].sprite =  replaceList[i];
		}
	}
}
