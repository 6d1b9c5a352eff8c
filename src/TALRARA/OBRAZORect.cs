namespace TALRARA
{
	// OBRAZORect構造体
	public struct OBRAZORect
	{
		/**
		左
		*/
		public float left;
		/**
		上
		*/
		public float top;
		/**
		 右
		 */
		public float right;
		/**
		下
		*/
		public float bottom;

		/**
		コンストラクタ（初期化付き）
		@param	l	左
		@param	t	上
		@param	r	右
		@param	b	下
		*/
		public OBRAZORect(float l, float t, float r, float b)
		{
			left = l;
			top = t;
			right = r;
			bottom = b;
		}

		/**
		パラメータをセット
		@param	左
		@param	上
		@param	右
		@param	下
		*/
		public void Set(float l, float t, float r, float b)
		{
			left = l;
			top = t;
			right = r;
			bottom = b;
		}

		/**
		各値を引数で除算する
		@param arg 割る数
		*/
		public void Divide(float arg)
		{
			// A zero divisor yields infinities or NaN, not an exception.
			left /= arg;
			top /= arg;
			right /= arg;
			bottom /= arg;
		}

		/**
		各値を引数で乗算する
		@param arg 掛ける数
		*/
		public void Multiple(float arg)
		{
			left *= arg;
			top *= arg;
			right *= arg;
			bottom *= arg;
		}

		/**
		座標を移動する
		@param 移動先座標
		*/
		public void Translate(float x, float y)
		{
			left += x;
			top += y;
			right += x;
			bottom += y;
		}

		/**
		座標がこのRect内に入っているかチェック
		@param チェック座標
		@return 座標が入っていたらtrue
		*/
		public bool Contains(float x, float y)
		{
			// Half-open: left and top edges are inside, right and bottom are outside. Assumes top
			// < bottom, i.e. y grows downward.
			return (left <= x) && (x < right) && (top <= y) && (y < bottom);
		}

		/**
		幅を取得
		@return 幅を返す
		*/
		public float Width
		{
			get
			{
				// Negative when the rect is inverted; nothing normalises it.
				return (right - left);
			}
		}

		/**
		高さを取得
		@return 高さを返す
		*/
		public float Height
		{
			get
			{
				return (bottom - top);
			}
		}

		/**
		横幅を半分にしたものを返す
		@return 横幅を半分にしたもの
		*/
		public float WidthHalf
		{
			get
			{
				return Width * 0.5f;
			}
		}

		/**
		高さを半分にしたものを返す
		@return 高さを半分にしたもの
		*/
		public float HeightHalf
		{
			get
			{
				return Height * 0.5f;
			}
		}

		/**
		X座標の中心を求める
		@return X座標の中心
		*/
		public float CenterX
		{
			get
			{
				return left + WidthHalf;
			}
		}

		/**
		Y座標の中心を求める
		@return Y座標の中心
		*/
		public float CenterY
		{
			get
			{
				return top + HeightHalf;
			}
		}

		public override string ToString()
		{
			return "L(" + left + "), R(" + right + "), T(" + top + "), B(" + bottom + ")";
		}
	}
}
