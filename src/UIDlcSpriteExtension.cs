using UnityEngine;


public static class UIDlcSpriteExtension
{
    /// <summary>
    /// 원하는 이미지로 변경한다.\n
    /// 리턴값을 0, 1만 체크하면 됨
    /// </summary>
    /// <param name="sprite"></param>
    /// <param name="spriteName"></param>
    /// <returns>UIDlcSprite.ERR_NONE, UIDlcSprite.WARN_WAIT</returns>
    public static int SetDlcSpriteName(this UISprite sprite, string spriteName)
    {
        // Returns 0 or 1 on success; negative codes have already gone to OnFailed.
        return UIDlcSprite.SetSprite(spriteName, sprite, 0, null);
    }

    /// <summary>
    /// 원하는 이미지로 변경한다.\n
    /// 리턴값을 0, 1만 체크
    /// </summary>
    /// <param name="sprite"></param>
    /// <param name="spriteName"></param>
    /// <param name="tagId">콜백때 같이 넘어가는 값, user data 같은 의미</param>
    /// <param name="callback">우선 시도, 실패하면 등록해둠</param>
    /// <returns>UIDlcSprite.ERR_NONE, UIDlcSprite.WARN_WAIT</returns>
    public static int SetDlcSpriteName(this UISprite sprite, string spriteName, int tagId, UIDlcSprite.OnSetCallback callback)
    {
        return UIDlcSprite.SetSprite(spriteName, sprite, tagId, callback);
    }

    /// <summary>
    /// 원하는 이미지로 변경한다.\n
    /// SetDlcSpriteName 사용을 기본으로 하는데 이때 Sprite Component를 활성화 상태로 자동 설정해줌
    /// 리턴값을 0, 1만 체크
    /// </summary>
    /// <param name="sprite"></param>
    /// <param name="spriteName"></param>
    /// <returns>UIDlcSprite.ERR_NONE, UIDlcSprite.WARN_WAIT</returns>
    public static int SetDlcSpriteNameAndAutoVisible(this UISprite sprite, string spriteName)
    {
        // The callback runs only after a successful bind, either right away or when the deferred
        // load finishes.
        int ret =  UIDlcSprite.SetSprite(spriteName, sprite, 0, (spr, tg) =>
        {
            //동적으로 다운로드 받는경우
            //show로 들어가는 순서를 조정하거나
            //성공하면 sprite 컴포넌트를 show할 수있다.
            sprite.enabled = true;
        });

        // Hidden until the deferred load shows it; after a failed bind the visibility stays as it
        // was.
        if (ret == UIDlcSprite.WARN_WAIT)
        {
            sprite.enabled = false;
        }

        return ret;
    }

    /// <summary>
    /// DLC Sprite를 사용하지 않는다.
    /// </summary>
    public static bool RemoveDlcSprite(this UISprite sprite)
    {
        // Unbinds the sprite and lowers its atlas use count.
        return UIDlcSprite.RemoveSprite(sprite);
    }
}
