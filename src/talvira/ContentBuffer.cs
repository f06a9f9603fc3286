/*
 * Holds the body bytes of a PDF stream object in a MemoryStream, alongside the dictionary entries
 * it inherits from ElementDictionary. WriteEntries decodes the body in place according to its
 * Filter entry. ApplyTo writes the object: it picks a compression codec, encodes, optionally
 * encrypts, sets Length, and emits the dictionary followed by stream/endstream. The ciphers list,
 * the dirty flag and the encryption flags are state shared by these paths. AttachCompression must
 * run before EncodeFilters, which ApplyTo arranges.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;
using EvoPdf;
namespace talvira {
	[Serializable]
	internal class ContentBuffer: ElementDictionary,IScopedResource,IDisposable,ITimeline {
		/// <summary>
		/// MemoryStream.ToArray returns a new array, so callers get a copy of the buffer rather
		/// than the buffer itself.
		/// </summary>
		public byte[] GetData(){ return ReadBuffer(); }
		/// <summary>
		/// Codecs used when writing; only AttachCompression fills this, and it clears the list
		/// first.
		/// </summary>
		private ArrayList ciphers;
		protected MemoryStream buffer;
		private bool dirty;
		private bool disposed;
		/// <summary>
		/// Set by Advance or Reset; once it is true, Advance does nothing.
		/// </summary>
		private bool encrypted;
		/// <summary>
		/// Set by Keys; when true, ApplyTo skips Transform.
		/// </summary>
		private bool encryptionDisabled;
		/// <summary>
		/// When true, ApplyTo keeps a one-element Filter array as an array.
		/// </summary>
		public bool Bypass;
		/// <summary>
		/// This also clears ciphers, so the codec list stays empty until AttachCompression runs
		/// again. A null argument leaves the buffer empty.
		/// </summary>
		public void SetData(byte[] A_0){
			ciphers.Clear();buffer.SetLength(0L);buffer.Position=0L;
			if(A_0!=null) {WriteBytes(A_0);}
		}
		public long GetLength() {return buffer.Length;}
		protected ICipher [] GetItems() {return (ICipher[]) ciphers.ToArray(typeof(ICipher));}
		/// <summary>
		/// This reports false while ciphers is empty, so EncodeFilters and the Filter removal at
		/// the end of ApplyTo only act after AttachCompression has added a codec.
		/// </summary>
		internal virtual bool IsDirty {
			get {if(ciphers.Count!=0) {return dirty;}else{return false;}}
			set {if(dirty!=value){dirty = value;}}
		}
		internal ElementCollection2 GetChildren(){
			return children;
		}
		public bool IsDisposed {get {return disposed;}}
		public bool IsReady() {return encrypted;}
		private ElementCollection2 children = new ElementCollection2();
		public ContentBuffer() {Initialize();}
		public ContentBuffer(ElementDictionary A_0,byte[] A_1): base(A_0){
			if(A_1==null) {
				throw new Exception(ViewerPreferences.DecryptString("",19));
			}
			Initialize();
			// Initialize sets dirty to true, so it is cleared here after the given bytes are
			// loaded.
			dirty = false;
			buffer.Write(A_1, 0, A_1.Length);
		}
		/// <summary>
		/// The disposed flag makes a second call do nothing.
		/// </summary>
		public override void Dispose(){
			if(disposed) {return;}
			base.Dispose();
			if(ciphers!=null) {
				ciphers.Clear();
				ciphers=null;
			}
			if(buffer!=null) {buffer.Close();buffer=null;}
			disposed=true;
		}
		public long WriteText(string A_0){byte[] bytes;
			if(A_0==null) {throw new Exception(ViewerPreferences.DecryptString("",9));}
			// Text without multibyte characters is written as ASCII, one byte per character, so
			// "abc" writes 3 bytes. The return value is the number of bytes written.
			if(!ConversionHelper.HasMultibyteChars(A_0)) {bytes=Encoding.ASCII.GetBytes(A_0);}else{bytes=ConversionHelper.EncodeUnicode(A_0, true);}
			buffer.Write(bytes, 0, bytes.Length);
			return bytes.Length;
		}
		public long WriteBytes(byte[] A_0){
			if(A_0==null) {throw new Exception(ViewerPreferences.DecryptString("",3));}
			buffer.Write(A_0, 0, A_0.Length);
			return A_0.Length;
		}
		/// <summary>
		/// A Wrapper is unwrapped first. A single name decodes once. A list decodes in list order,
		/// and each pass feeds the next. Anything else throws. Filter is removed and dirty is set
		/// even when no Filter entry exists.
		/// </summary>
		public void WriteEntries(){
			IStreamState filter = iv("Filter");
			if(filter is Wrapper) {
				filter = ((Wrapper) filter).ᜄ();
			}
			if(filter != null) {
				if(filter is ViewerPreference) {
					SetData(DecodeFilter(GetData(), ((ViewerPreference) filter).ᜄ()));
				}
				else if(filter is ElementList) {
					IEnumerator ienum = ((ElementList) filter).GetEnumerator();
					try{
						while(ienum.MoveNext()) {
							string name = ((IStreamState) ienum.Current as ViewerPreference).ᜄ();
							if(name == null) {throw new Exception(ViewerPreferences.DecryptString("",17));}
							SetData(DecodeFilter(GetData(), name));
						}
					}finally{IDisposable disposable = ienum as IDisposable;if(disposable!=null)disposable.Dispose();}
				}
				else {
					throw new Exception(ViewerPreferences.DecryptString("",17));
				}
			}
			RemoveName("Filter");
			dirty = true;
		}
		/// <summary>
		/// Encrypts at most once, with A_1 as the first argument to EncryptObject. A null encryptor
		/// leaves encrypted false, so a later call can still encrypt.
		/// </summary>
		public void Advance(PdfEncryptor A_0,long A_1){
			if(encrypted == false) {
				if(A_0 != null) {
					encrypted = true;
					SetData(A_0.EncryptObject(A_1, GetData(), false));
				}
			}
		}
		/// <summary>
		/// Marks the data as encrypted without changing it, so a later Advance does nothing.
		/// </summary>
		public void Reset(){
			encrypted = true;
		}
		public void Keys(){encryptionDisabled = true;}
		public override void ApplyTo(ObjectStreamWriter A_0){byte[] data;
			long position;
			long length;
			ObjectStreamWriter filter_stream;
			int i;int count;
			if(A_0 == null) {
				throw new Exception(ViewerPreferences.DecryptString("",2));
			}
			AttachCompression(A_0);
			// Anything written to the buffer past this length during the call is cut off at the
			// end.
			position = buffer.Length;
			length = buffer.Length;
			filter_stream = new ObjectStreamWriter(buffer);
			filter_stream.ᜇ(A_0.Root());
			i = 0;
			count = GetChildren().Count;
			while(i < count) {
				GetChildren().ᜎ(i).ApplyTo(filter_stream);
				i ++;
			}
			// Children are cleared only when Root().md() returns true.
			if(A_0.Root().md()) {
				GetChildren().Clear();
			}
			filter_stream.Flush();
			data = filter_stream.Bytes();
			data = EncodeFilters(data);
			if(!encryptionDisabled) {
				data = Transform(data, A_0);
			}
			// Length is set only after encoding and encryption, so it counts the exact bytes
			// written below.
			base.Put("Length", new PdfNumber((long) data.Length));
			if(!Bypass) {
				CollapseFilterArray();
			}
			base.ApplyTo(A_0);
			A_0.WriteString("stream");
			A_0.WriteString("\r\n");
			A_0.WriteBytes(data);
			A_0.WriteString("\r\n");
			A_0.WriteString("endstream");
			A_0.WriteString("");
			filter_stream.Dispose();
			buffer.Position = position;
			buffer.SetLength(length);
			// Removes the Filter entry that EncodeFilters added, because the buffer itself still
			// holds unencoded data.
			if(IsDirty) {RemoveName("Filter");}
		}
		internal void SetBuffer(MemoryStream A_0){
			if(A_0 == null) {
				throw new Exception(ViewerPreferences.DecryptString("",19));
			}
			buffer = A_0;
		}
		internal void GetInteger(string A_0){
			if(A_0 == null) {
				throw new Exception(ViewerPreferences.DecryptString("",10));
			}
			// On a MemoryStream, SetLength(0) also moves the position to 0. Unlike SetData, this
			// keeps ciphers.
			buffer.SetLength(0L);
			WriteText(A_0);
		}
		internal void LoadBytes(byte[] A_0){
			if(A_0 == null) {
				throw new Exception(ViewerPreferences.DecryptString("",5));
			}
			buffer.SetLength(0L);
			WriteBytes(A_0);
		}
		private byte[] DecodeFilter(byte[] A_0,string A_1){ICipher cipher;
			if(A_0==null) {
				throw new Exception(ViewerPreferences.DecryptString("",4));
			}
			if(A_1 == null) {
				throw new Exception(ViewerPreferences.DecryptString("",4));
			}
			// Empty input returns before a codec is created, so an unsupported filter name does
			// not throw here.
			if(A_0.Length == 0) {
				return A_0;
			}
			cipher = CreateFilter(A_1);
			return ApplyPredictor(cipher.DecryptBytes(A_0), A_1);
		}
		/// <summary>
		/// Only FlateDecode and LZWDecode are supported. Any other name throws, with the name
		/// appended to the message.
		/// </summary>
		private ICipher CreateFilter(string A_0){
			if(A_0 == null) {
				throw new Exception(ViewerPreferences.DecryptString("",13));
			}
			if(A_0 == "FlateDecode") {
				return new FlateStreamCodec();
			}
			if(A_0 == "LZWDecode") {
				return new LzwDecoder();
			}
			throw new Exception(ViewerPreferences.DecryptString("",13) + A_0);
		}
		private byte[] ApplyPredictor(byte[] A_0,string A_1){IStreamState value;
			ElementDictionary parameters;
			int predictor;
			int colors;
			int columns;
			if(A_1 != "FlateDecode") {
				return A_0;
			}
			value = iv("DecodeParms");
			if(value == null) {
				return A_0;
			}
			parameters = value as ElementDictionary;
			if(parameters == null) {
				throw new Exception(ViewerPreferences.DecryptString("",6));
			}
			// A missing Predictor counts as 1, which leaves the data unchanged.
			predictor = (int)((parameters.iv("Predictor") as PdfNumber)?.Value() ?? 1);
			if(predictor == 1) {
				return A_0;
			}
			if(predictor == 2) {
				throw new Exception(ViewerPreferences.DecryptString("",6));
			}
			if(predictor >= 16 || predictor <= 2) {
				throw new Exception(ViewerPreferences.DecryptString("",6) + predictor.ToString());
			}
			colors = 1;
			columns = 1;
			value = parameters.iv("Colors");
			if(value != null) {
				colors = (int)(value as PdfNumber).Value();
			}
			value = parameters.iv("Columns");
			if(value != null) {
				columns = (int)(value as PdfNumber).Value();
			}
			value = parameters.iv("BitsPerComponent");
			if(value != null) {
				(value as PdfNumber).Value();
			}
			// The row width passed is colors times columns; for example, Colors 3 and Columns 100
			// give 300.
			return PngFilters.Decode(A_0, colors * columns);
		}
		private void CollapseFilterArray(){ElementList filters;
			filters=iv("Filter") as ElementList;
			// Replaces a one-element Filter array with its only element.
			if(filters!=null && filters.Count == 1) {ir("Filter", filters.ᜊ(0));}}
		private void Initialize(){
			buffer = new MemoryStream();
			ciphers = new ArrayList();
			dirty = true;
		}
		private byte[] ReadBuffer(){byte[] result;
			result = buffer.ToArray();
			return result;
		}
		/// <summary>
		/// Ciphers are applied from last to first, skipping any that are null or whose Cache() is
		/// 0. Each applied name is appended in that same order: for ciphers [A,B], B encodes first,
		/// then A, and the names become [B,A]. Filter is set even when the list ends up empty.
		/// </summary>
		private byte[] EncodeFilters(byte[] A_0){byte[] result;
			ElementList names;
			ICipher cipher;
			int index;
			result = A_0;
			if(IsDirty) {
				names = new ElementList();
				index = GetItems().Length - 1;
				while(index >= 0) {
					cipher = GetItems()[index];
					if(cipher != null && cipher.Cache() != 0) {
						names.AppendItem(CreateName(cipher.Signature()));
						result = cipher.EncryptBytes(result);
					}
					index --;
				}
				base.Put("Filter", names);
			}
			return result;
		}
		/// <summary>
		/// Encrypts only when the document's state has a node, passing true to EncryptObject;
		/// otherwise the bytes are returned unchanged.
		/// </summary>
		internal byte[] Transform(byte[] A_0,ObjectStreamWriter A_1){Document2 document;
			ViewState state;
			if(A_0 == null) {
				throw new Exception(ViewerPreferences.DecryptString("",12));
			}
			if(A_1 == null) {
				throw new Exception(ViewerPreferences.DecryptString("",12));
			}
			document = A_1.Root();
			state = document.ᝀ();
			if(state.HasNode()) {
				A_0 = state.Node().EncryptObject(document.ma().ᜆ(), A_0, true);
			}
			return A_0;
		}
		/// <summary>
		/// The list ends with at most one codec. It stays empty when document.ᝁ() is zero;
		/// otherwise it takes the writer's codec for ImageQuality.Medium. A FlateStreamCodec is
		/// given that same value through CodecKind.
		/// </summary>
		private void AttachCompression(ObjectStreamWriter A_0){Document2 document;
			ICipher cipher;
			FlateStreamCodec flate;
			if(A_0 == null) {
				throw new Exception(ViewerPreferences.DecryptString("",11));
			}
			document = A_0.Root();
			ciphers.Clear();
			if(document.ᝁ() == 0) {
				return;
			}
			cipher = A_0.ᜋ(ImageQuality.Medium);
			if(!ciphers.Contains(cipher)) {
				ciphers.Add(cipher);
			}
			flate = cipher as FlateStreamCodec;
			if(flate != null) {
				flate.CodecKind(document.ᝁ());
			}
		}
	}
}
