/*
 * Wraps a target stream so that raw bytes and encoded text can be written to it. A target that
 * cannot seek gets an in-memory buffer instead, and Dispose copies that buffer to the target. The
 * writer also keeps a list of ICipher items, keyed by the ImageQuality value their Cache method
 * returns, and holds a Document2 root reference. A public constructor must run first, because the
 * private one leaves the stream and encoding null.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Reflection;

namespace talvira
{

	[ DefaultMember( "Item" ) ]
	internal class ObjectStreamWriter: TextWriter, IDisposable
	{
		/// <summary>
		/// Seeds the list with a pass-through item of kind Low, so FindOfKind and GetOrAddOfKind
		/// for Low return this first entry.
		/// </summary>
		private ObjectStreamWriter()
		{
			items = new System.Collections.ArrayList();
			ICipher directItem = new DirectItem();
			items.Add( directItem );
		}

		/// <summary>
		/// For a buffered target, copies every byte of the MemoryStream to outputStream with
		/// WriteTo, wherever the current position is, and then closes the buffer.
		/// </summary>
		public void Dispose()
		{
			if ( stream != null && !isOpen )
			{
				stream.Close();
				stream = null;
			}
			if ( outputStream != null && isOpen && stream != null )
			{
				( stream as MemoryStream ).WriteTo( outputStream );
				stream.Close();
				stream = null;
			}
			System.GC.SuppressFinalize( this );
		}

		public override System.Text.Encoding Encoding
		{
			get
			{
				return encoding;
			}
		}

		/// <summary>
		/// Encodes the text with the chosen encoding, which is ASCII through the one-argument
		/// constructor; for "AB" in ASCII two bytes are written and 2 is returned.
		/// </summary>
		public long WriteString( string text )
		{
			return WriteBytes( encoding.GetBytes( text ) );
		}
		/// <summary>
		/// Writes at the buffer's current position and returns the byte count, not the new
		/// position.
		/// </summary>
		public long WriteBytes( byte[] data )
		{
			Buffer().Write( data, 0, data.Length );
			return data.Length;
		}

		/// <summary>
		/// Rejects null, then ignores an item whose kind is already present, so each kind keeps
		/// only its first item.
		/// </summary>
		public void AddItem( ICipher item )
		{
			if ( item == null )
			{
				throw new System.Exception( EvoPdf.ViewerPreferences.DecryptString( "", 19 ) );
			}
			if ( !ContainsKind( item.Cache() ) )
			{
				items.Add( item );
			}
		}

		/// <summary>
		/// Low is skipped because the constructor's pass-through item already stands for it.
		/// </summary>
		public void AddOfKind( ImageQuality kind )
		{
			if ( kind == ImageQuality.Low )
			{
				return;
			}
			if ( !ContainsKind( kind ) )
			{
				ICipher item = CreateOfKind( kind );
				items.Add( item );
			}
		}

		/// <summary>
		/// Reports Low as always present and otherwise scans the list for an item whose Cache value
		/// equals the kind.
		/// </summary>
		public bool ContainsKind( ImageQuality kind )
		{
			if ( kind == ImageQuality.Low )
			{
				return true;
			}
			int count = items.Count;
			for ( int i = 0; i < count; i++ )
			{
				ICipher item = ( items[ i ] as ICipher );
				if ( item != null && item.Cache() == kind )
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Reuses an existing item of the kind, or creates one; AddItem then stores it.
		/// </summary>
		public ICipher GetOrAddOfKind( ImageQuality kind )
		{
			ICipher item = FindOfKind( kind );
			if ( item == null )
			{
				item = CreateOfKind( kind );
				AddItem( item );
			}
			return item;
		}

		/// <summary>
		/// Medium maps to FlateStreamCodec and every other kind maps to the pass-through item.
		/// </summary>
		private ICipher CreateOfKind( ImageQuality kind )
		{
			if ( kind != ImageQuality.Medium )
			{
				return new DirectItem();
			}
			return new FlateStreamCodec();
		}

		private ICipher FindOfKind( ImageQuality kind )
		{
			int count = items.Count;
			for ( int i = 0; i < count; i++ )
			{
				ICipher item = ( items[ i ] as ICipher );
				if ( item != null && item.Cache() == kind )
				{
					return item;
				}
			}
			return null;
		}

#region Variables... 

		/// <summary>
		/// This is either the caller's seekable target or the in-memory buffer that stands in for a
		/// non-seekable one.
		/// </summary>
		private System.IO.Stream stream;
		private System.Collections.ArrayList items;
		private System.Text.Encoding encoding;
		private bool isOpen;
		private long position;
		private Document2 root;
		/// <summary>
		/// Set only when the target cannot seek; Dispose uses it as the destination of the buffered
		/// bytes.
		/// </summary>
		private System.IO.Stream outputStream;

#endregion

		public ObjectStreamWriter( System.IO.Stream target ) : this( target, System.Text.Encoding.ASCII )
		{

		}

		public ObjectStreamWriter( System.IO.Stream target, System.Text.Encoding textEncoding ) : this()
		{
			if ( target == null )
			{
				throw new System.Exception( EvoPdf.ViewerPreferences.DecryptString( "", 18 ) );
			}
			if ( textEncoding == null )
			{
				throw new System.Exception( EvoPdf.ViewerPreferences.DecryptString( "", 18 ) );
			}
			// Seekable targets are written directly; others go through a MemoryStream until
			// Dispose.
			if ( target.CanSeek )
			{
				this.stream = target;
			}
			else
			{
				this.outputStream = target;
				this.stream = new System.IO.MemoryStream();
			}
			this.encoding = textEncoding;
			this.isOpen = true;
		}

		public System.IO.Stream Buffer()
		{
			return this.stream;
		}

		public long Length()
		{
			return Buffer().Length;
		}

		/// <summary>
		/// Falls back to the stored field when the underlying stream cannot seek.
		/// </summary>
		public long Position()
		{
			if ( this.stream.CanSeek )
			{
				return this.stream.Position;
			}
			return this.position;
		}

		public void SetPosition( long value )
		{
			if ( this.stream.CanSeek )
			{
				this.stream.Position = value;
				return;
			}
			this.position = value;
		}

		public Document2 Root()
		{
			return this.root;
		}

		public void Seek( long value )
		{
			SetPosition( value );
		}

		/// <summary>
		/// Delegates to SetRoot, so null is rejected the same way.
		/// </summary>
		public void ᜇ( Document2 value )
		{
			SetRoot( value );
		}

		/// <summary>
		/// Delegates to GetOrAddOfKind.
		/// </summary>
		public ICipher ᜋ( ImageQuality kind )
		{
			return GetOrAddOfKind( kind );
		}

		public Document2 GetDocument()
		{
			return Root();
		}

		public void SetRoot( Document2 value )
		{
			if ( value == null )
			{
				throw new System.Exception( EvoPdf.ViewerPreferences.DecryptString( "", 4 ) );
			}
			this.root = value;
		}

		public byte[] Bytes()
		{
			return ConversionHelper.ReadAllBytes( Buffer() );
		}
	}

	/// <summary>
	/// Leaves data unchanged: byte arrays and streams are returned as given after a null check, and
	/// it reports kind Low and an empty signature.
	/// </summary>
	internal class DirectItem: ICipher
	{
		public string Signature()
		{
			return string.Empty;
		}

		public ImageQuality Cache()
		{
			return ImageQuality.Low;
		}

		public DirectItem()
		{
		}

		public byte[] EncryptBytes( byte[] data )
		{
			if ( data == null )
			{
				throw new System.Exception( EvoPdf.ViewerPreferences.DecryptString( "", 16 ) );
			}
			return data;
		}
		public System.IO.Stream EncryptStream( System.IO.Stream input )
		{
			if ( input == null )
			{
				throw new System.Exception( EvoPdf.ViewerPreferences.DecryptString( "", 3 ) );
			}
			return input;
		}
		/// <summary>
		/// Returns ConversionHelper.EncodeText of the text rather than a computed digest, and
		/// ComputeTextHash does the same.
		/// </summary>
		public byte[] ComputeHash( string text )
		{
			if ( text == null )
			{
				throw new System.Exception( EvoPdf.ViewerPreferences.DecryptString( "", 1 ) );
			}
			return ConversionHelper.EncodeText( text );
		}

		public byte[] ComputeTextHash( string text )
		{
			if ( text == null )
			{
				throw new System.Exception( EvoPdf.ViewerPreferences.DecryptString( "", 4 ) );
			}
			return ConversionHelper.EncodeText( text );
		}

		public byte[] DecryptBytes( byte[] data )
		{
			if ( data == null )
			{
				throw new System.Exception( EvoPdf.ViewerPreferences.DecryptString( "", 11 ) );
			}
			return data;
		}

		public System.IO.Stream DecryptStream( System.IO.Stream input )
		{
			if ( input == null )
			{
				throw new System.Exception( EvoPdf.ViewerPreferences.DecryptString( "", 6 ) );
			}
			return input;
		}
	}
}
