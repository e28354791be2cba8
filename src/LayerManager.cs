using UnityEngine;

/// <summary>
/// Moves objects between the cameras' layers and the renderers' sorting layers.
/// </summary>
public static class LayerManager {
	/// <summary>
	/// The sorting layers, by name.
	/// </summary>
	public static class SortingLayers {
		public const string Default = "Default";
		public const string Window = "Window";
		public const string ParticleOnWindow = "ParticleOnWindow";
		public const string SpineOnUI = "SpineOnUI";
	}

	/// <summary>
	/// Puts the object and everything under it on the named layer.
	/// </summary>
	public static void ChangeLayers( Transform trans, string strLayerName ) {
		ChangeLayers( trans, LayerMask.NameToLayer( strLayerName ) );
	}

	public static void ChangeLayers( Transform trans, int nLayer ) {
		if ( null == trans || nLayer < 0 ) {
			return;
		}

		trans.gameObject.layer = nLayer;
		for ( int i = 0; i < trans.childCount; ++i ) {
			ChangeLayers( trans.GetChild( i ), nLayer );
		}
	}

	public static void ChangeSortingLayer( ParticleSystem particle, string strSortingLayer, int nSortingOrder = 0 ) {
		if ( null == particle ) {
			return;
		}

		Renderer renderer = particle.GetComponent<Renderer>( );
		if ( null == renderer ) {
			return;
		}
		renderer.sortingLayerName = strSortingLayer;
		renderer.sortingOrder = nSortingOrder;
	}
}
