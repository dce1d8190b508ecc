/*
 * Manages floating name tags. The template panel is hidden on Awake. AddTag clones it under the
 * same parent and starts it tracking a target. RemoveTag destroys the first tag found for a given
 * transform.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Multi game tag
/// </summary>
public class UIMultiGameTag : AuiWindow{
	public UIMultiGameNameTag panelOrg;
	List<UIMultiGameNameTag> tagList = new List<UIMultiGameNameTag>();
	
	void Awake (){
		panelOrg.gameObject.SetActiveRecursively(false);
	}
	
	public void AddTag ( Transform target , int grade , String name ){
		UIMultiGameNameTag obj = Instantiate( panelOrg ) as UIMultiGameNameTag;
		obj.transform.parent = panelOrg.transform.parent;
		obj.Show( target, grade, name );
		tagList.Add(obj);
	}
	
	public void RemoveTag ( Transform target ){
		// Only the first matching tag is removed. If one target was added twice, its other tag
		// stays.
		UIMultiGameNameTag tagInfo = tagList.Find( delegate( UIMultiGameNameTag obj ){
			return obj.target == target;
		});
		if( tagInfo != null ){
			tagList.Remove( tagInfo );
			Destroy( tagInfo.gameObject );
		}
	}
}
