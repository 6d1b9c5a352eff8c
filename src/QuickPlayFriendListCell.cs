/*
 * Shows one friend ranking row with photo, name, score, rank frame and badge. UpdateSlot fills the
 * row in three separate try blocks, so a bad photo URL or a missing part still lets the other
 * parts update. Any failure falls back to ReleaseSlot. The photo loads asynchronously, and
 * OnPhotoChange applies a result only when its key still matches PhotoUrl, which drops photos that
 * arrive after the row was reused.
 */
using System;

using UnityEngine;

public sealed class QuickPlayFriendListCell : MonoBehaviour
{
    public  GameObject CellBase;
    public  UITexture  ImgPhoto;
    public  UILabel    TextName;
    public  UINumber   NumScore;
    public  GameObject ImgMe;
    public  GameObject[] ImgFrames;
    public  GameObject FrameGold;
    public  GameObject FrameSilver;
    public  GameObject FrameBronze;
    public  GameObject FrameNormal;
    public  UINumber   Rank;
    public  UnityEngine.GameObject badge_1;
    public Texture2D DefImgPhoto;

    /// <summary>
    /// Lets the public methods run Awake themselves when called before Unity has woken the object;
    /// the flag keeps the setup from running twice.
    /// </summary>
    [HideInInspector] public bool IsAwake = false;

    /// <summary>
    /// URL of the latest photo request; OnPhotoChange compares each result against it.
    /// </summary>
    private string PhotoUrl;
    /// <summary>
    /// Holds the loaded photo result while it is shown; assigning null releases it.
    /// </summary>
    private WWWImage.Result ImgRamCache;

    /// <summary> フレンドのアカウント情報を知った時のIDを取得する </summary>
    public int FriendId { get; private set; } // 親クラスでのIndex ではなく、アカウントID



    void Awake()
    {
        if (this.IsAwake) { return; }
        this.IsAwake = true;
        this.FriendId = -1;
    }

    public void NoScore()
    {
        if( !this.IsAwake) { this.Awake(); }
        this.FrameGold.SetActive(false);
        this.FrameSilver.SetActive(false);
        this.FrameBronze.SetActive(false);
        this.FrameNormal.SetActive(false);
        this.badge_1.SetActive(false);
        this.NumScore.gameObject.SetActive(false);
        this.ImgMe.gameObject.SetActive(false);
        this.TextName.text = "NO SCORE";
        this.ImgPhoto.gameObject.SetActive(true);
        this.ImgPhoto.mainTexture = this.DefImgPhoto;
    }

    public void UpdateSlot(uint rank, uint score, string name, string specialName, bool isMe, string photoUrl)
    {
        if( !this.IsAwake) { this.Awake(); }
        // A null name becomes empty so the label is never given null.
        if (name == null) {
            name = string.Empty;
        }

        // NOTE ランク、ネームテキスト、スコアは、写真URLが壊れていてもできれば更新する
        try
        {
            WWWImage.Result.Assign( ref this.ImgRamCache, null );

            // badge_1 is shown only for rank 1.
            this.badge_1.SetActive(rank == 1);

            this.NumScore.gameObject.SetActive(true);
            // Maps rank to a frame: rank 1 uses frame 0, and ranks past the array end share the
            // last frame. For example, rank 5 with 3 frames uses frame 2, and rank 0 clamps to 0.
            int frameIndex = Mathf.Clamp((int)rank - 1, 0, this.ImgFrames.Length - 1);
            for (int i = 0, iMax = this.ImgFrames.Length; i < iMax; ++i)
            {
                this.ImgFrames[i].SetActive(i == frameIndex);
            }

            this.TextName.text  = name;

            this.NumScore.Value = score;
            this.ImgMe.SetActive(isMe);

            // 一旦リセット
            this.ImgPhoto.gameObject.SetActive(true);
            this.ImgPhoto.mainTexture = this.DefImgPhoto;
        }
        catch (Exception e) {
            Debug.LogWarning("#1");
            Debug.LogWarning(e);
            this.ReleaseSlot();
        }

		try
		{
			// Stored before the request starts, so a slower earlier request for another URL is
			// ignored in OnPhotoChange.
			this.PhotoUrl = photoUrl;
	        if( false == String.IsNullOrEmpty(photoUrl) )
	        {

				// Each callback checks that the row still exists, its texture is still set and the
				// scene has not changed since the request. The player's own photo uses
				// LoadFrom_RAM_or_WWW, and friends use LoadOneTime.
				int	  curSceneId = SceneManager.CurrentSceneId;

				if( isMe )
				{
					WWWImage.LoadFrom_RAM_or_WWW( photoUrl, 0, true,
							(WWWImage.Result ret) =>
							{
								if( this && this.ImgPhoto
								 && curSceneId == SceneManager.CurrentSceneId )
								{
									this.OnPhotoChange(ret);
								}
							});
				}
				else
				{
					WWWImage.LoadOneTime( photoUrl, 0, true, true,
										  (WWWImage.Result ret) =>
										  {
												if( this && this.ImgPhoto
												 && curSceneId == SceneManager.CurrentSceneId )
												{
									            	this.OnPhotoChange(ret);
												}
										  });
				}
	        }
        }
        catch (Exception e) {
            Debug.LogWarning("#2");
            Debug.LogWarning(e);
            this.ReleaseSlot();
        }

        try
        {
            // Picks the gold, silver or bronze object for ranks 1 to 3 and the normal one
            // otherwise; Rank is optional and only set when present.
            this.FrameGold.SetActive(false);
            this.FrameSilver.SetActive(false);
            this.FrameBronze.SetActive(false);
            this.FrameNormal.SetActive(false);
            if (rank == 1)
            {
                this.FrameGold.SetActive(true);
            }
            else if (rank == 2)
            {
                this.FrameSilver.SetActive(true);
            }
            else if (rank == 3)
            {
                this.FrameBronze.SetActive(true);
            }
            else 
            {
                this.FrameNormal.SetActive(true);
            }
            if (this.Rank != null) {
                this.Rank.Value = rank;
            }
        }
        catch (Exception e) {
            Debug.LogWarning("#3");
            Debug.LogWarning(e);
            this.ReleaseSlot();
        }
    }

    /// <summary>
    /// Resets the photo to the default and releases the held result; UpdateSlot also falls back to
    /// this after any failure.
    /// </summary>
    public void ReleaseSlot()
    {
        if( !this.IsAwake) { this.Awake(); }
        this.ImgPhoto.gameObject.SetActive(true);
        this.ImgPhoto.mainTexture = this.DefImgPhoto;
		WWWImage.Result.Assign( ref this.ImgRamCache, null );
    }

    private void OnPhotoChange(WWWImage.Result ret)
	{
		// Results for an older URL are ignored, and a failed load keeps the default photo.
		if( ret.Key.CompareTo( this.PhotoUrl ) == 0 )
	    {
		    if( ret.Value.IsSucceed )
		    {
		    	this.ImgPhoto.mainTexture = ret.Value.Texture;
				WWWImage.Result.Assign( ref this.ImgRamCache, ret );
		    }
		}
    }

    public void ClosePatternSelectPopup()
    {
        if( !this.IsAwake) { this.Awake(); }
    }

    void OnDisable()
    {
        this.ClosePatternSelectPopup();
    }
}
