/*
 * Sets the draw order of a tk2d sprite or SpriteRenderer from its world position at start, so
 * larger x draws behind and larger y draws in front.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ZSorting : MonoBehaviour{
		public int _offset;
	public void Sort() {
		var sprite = GetComponent<tk2dSprite> ();
		if(sprite){
			// Casts truncate toward zero, so x=3.7, y=1.2 with _offset 0 gives -3 + 2 = -1.
			sprite.SortingOrder = -(int)(transform.position.x) + (int)(transform.position.y) * 2 + _offset;
		}else{
			var renderer = GetComponent<SpriteRenderer>();
			renderer.sortingOrder = -(int)(transform.position.x) + (int)(transform.position.y) * 2 + _offset;
		}
	}
	
	void Start () {
		Sort();
	}
	
}
