/*
 * Holds a red, green and blue triple without alpha that converts implicitly to and from
 * System.Drawing.Color, so either type can be passed where the other is expected.
 */
using System;
using System.Drawing;

namespace Lorvotor.Common
{
	public sealed class YColor : IConvertible
	{
		private byte m_R = 0;
		private byte m_G = 0;
		private byte m_B = 0;
		
		/// <summary>
		/// The result is always fully opaque. A null YColor throws NullReferenceException when its
		/// channels are read.
		/// </summary>
		public static implicit operator Color(YColor c)
		{
			return Color.FromArgb(c.R, c.G, c.B);
		}
		/// <summary>
		/// The alpha channel of the source colour is dropped, so a half-transparent Color comes
		/// back opaque after a round trip.
		/// </summary>
		public static implicit operator YColor(Color c)
		{
			return YColor.FromArgb(c.R, c.G, c.B);
		}
		
		/// <summary>
		/// Unlike Color.FromArgb, this takes no alpha argument.
		/// </summary>
		public static YColor FromArgb(byte r, byte g, byte b)
		{
			return new YColor(r, g, b);
		}

		public byte R
		{
			get{return m_R;}
			set{m_R = value;}
		}
		public byte G
		{
			get{return m_G;}
			set{m_G = value;}
		}
		public byte B
		{
			get{return m_B;}
			set{m_B = value;}
		}

		/// <summary>
		/// All three channels start at zero, giving black.
		/// </summary>
		public YColor()
		{
		}
		public YColor(byte r, byte g, byte b)
		{
			m_R = r;
			m_G = g;
			m_B = b;
		}
		#region IConvertible メンバ

		public System.TypeCode GetTypeCode()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public bool ToBoolean(IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public byte ToByte(IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public char ToChar(IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public System.DateTime ToDateTime(IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public decimal ToDecimal(IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public double ToDouble(IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public short ToInt16(IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public int ToInt32(IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public long ToInt64(IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public sbyte ToSByte(IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public float ToSingle(IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public string ToString(IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		/// <summary>
		/// Convert.ChangeType reaches this method for non-primitive targets. Asking for Color
		/// returns an opaque Color through the implicit conversion, and any other type returns this
		/// YColor itself, not a value of the requested type.
		/// </summary>
		public object ToType(Type conversionType, IFormatProvider provider)
		{
			if ( conversionType == typeof( Color ) )
			{
				return (Color)this;
			}
			return this;
		}


		public ushort ToUInt16(IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public uint ToUInt32(IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public ulong ToUInt64(IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		#endregion
	}
}
