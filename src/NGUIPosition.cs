/*
 * Converts 2D points between pixel coordinates (top-left origin, y down), game coordinates
 * (bottom-left origin, y up) and NGUI local coordinates (screen centre, y up). World coordinates
 * scale so that y spans -1 to 1 over the screen height and x spans minus to plus the aspect ratio.
 * Screen size is read once, when the class's static fields are first initialized, so later
 * resolution changes are not reflected.
 */
using UnityEngine;

public static class NGUIPosition
{
    public static float AspectRatio = (float)Screen.width / (float)Screen.height;
    public static float AspectRatioInv = 1.0f / AspectRatio;
    public static float ScreenHalfW = Screen.width * 0.5f;
    public static float ScreenHalfH = Screen.height * 0.5f;
    public static float ScreenHalfWInv = 1.0f / (Screen.width * 0.5f);
    public static float ScreenHalfHInv = 1.0f / (Screen.height * 0.5f);

    // ピクセル座標をNGUIのローカル座標に変換
    public static Vector2 PixelPosToNGUILocalPos(Vector2 from)
    {
        return PixelPosToNGUILocalPos(from.x, from.y);
    }
    public static Vector2 PixelPosToNGUILocalPos(float x, float y)
    {
        // E.g. on 1920x1080, pixel (0,0) becomes (-960, 540) and pixel (960,540) becomes (0,0).
        return new Vector2(x - ScreenHalfW, ScreenHalfH - y);
    }

    // ゲーム座標をNGUIのローカル座標に変換
    public static Vector2 GamePosToNGUILocalPos(Vector2 from)
    {
        return GamePosToNGUILocalPos(from.x, from.y);
    }
    public static Vector2 GamePosToNGUILocalPos(float x, float y)
    {
        // Only the origin moves and y keeps pointing up, so game (0,0) becomes (-960,-540) on a
        // 1920x1080 screen.
        return new Vector2(x - ScreenHalfW, y - ScreenHalfH);
    }

    // NGUIのワールド座標をピクセル座標（左上0,0の座標のこと）に変換
    public static Vector2 NGUIWorldPosToPixelPos(Vector2 from)
    {
        return NGUILocalPosToPixelPos(ConvertNGUIWorldPosToLocalPos(from.x, from.y));
    }

    public static Vector2 NGUIWorldPosToPixelPos(float x, float y)
    {
        return NGUILocalPosToPixelPos(ConvertNGUIWorldPosToLocalPos(x, y));
    }

    // NGUIのローカル座標をピクセル座標（左上0,0の座標のこと）に変換
    public static Vector2 NGUILocalPosToPixelPos(Vector2 from)
    {
        return NGUILocalPosToPixelPos(from.x, from.y);
    }

    public static Vector2 NGUILocalPosToPixelPos(float x, float y)
    {
        return new Vector2(x + ScreenHalfW, ScreenHalfH - y);
    }

    // NGUIのワールド座標をゲーム座標（左下0,0の座標のこと）に変換
    public static Vector2 NGUIWorldPosToGamePos(Vector2 from)
    {
        return NGUILocalPosToGamePos(ConvertNGUIWorldPosToLocalPos(from.x, from.y));
    }

    public static Vector2 NGUIWorldPosToGamePos(float x, float y)
    {
        return NGUILocalPosToGamePos(ConvertNGUIWorldPosToLocalPos(x, y));
    }

    // NGUIのローカル座標をゲーム座標（左下0,0の座標のこと）に変換
    public static Vector2 NGUILocalPosToGamePos(Vector2 from)
    {
        return NGUILocalPosToGamePos(from.x, from.y);
    }

    public static Vector2 NGUILocalPosToGamePos(float x, float y)
    {
        return new Vector2(x + ScreenHalfW, y + ScreenHalfH);
    }

    // NGUIのワールド座標をローカル座標に変換
    public static Vector2 ConvertNGUIWorldPosToLocalPos(Vector2 from)
    {
        return ConvertNGUIWorldPosToLocalPos(from.x, from.y);
    }
    public static Vector2 ConvertNGUIWorldPosToLocalPos(float x, float y)
    {
        // On 1920x1080 both axes scale by 540 (x by 960 / 1.777…), so world (1,1) becomes local
        // (540,540) and one world unit is the same length on both axes.
        return new Vector2(x * AspectRatioInv * ScreenHalfW, y * ScreenHalfH);
    }

    // NGUIのローカル座標をワールド座標に変換
    public static Vector2 ConvertNGUILocalPosToWorldPos(Vector2 from)
    {
        return ConvertNGUILocalPosToWorldPos(from.x, from.y);
    }

    public static Vector2 ConvertNGUILocalPosToWorldPos(float x, float y)
    {
        // Exact inverse of the conversion above: local (540,540) returns to world (1,1).
        return new Vector2(x * AspectRatio * ScreenHalfWInv, y * ScreenHalfHInv);
    }
}
