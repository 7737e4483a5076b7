/*
 * Starts the movie texture on this object's UITexture material and sets it to loop.
 */
using UnityEngine;

public class MovieTextureController : MonoBehaviour
{
	private void Start ()
	{
		this.myTexture = base.GetComponent<UITexture> ();
		this.movie = (this.myTexture.material.mainTexture as MovieTexture);
		this.movie.Play ();
		this.movie.loop = true;
	}

	private UITexture myTexture;

	private MovieTexture movie;
}
