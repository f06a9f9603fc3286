/*
 * Wraps a native certificate context pointer. The constructor rejects a zero pointer. Initialize
 * then marshals the structures behind the pointer into managed fields (version, raw bytes, issuer
 * and subject names, two timestamps) and builds the signPara block used for signing. SignMessage
 * copies each message into unmanaged memory, passes them to CryptSignMessage with an output buffer
 * sized by GetSignatureSize, and frees the copies. Dispose releases the context and the
 * pointer-sized block held in signPara. Clone gives the copy its own handle from
 * CertDuplicateCertificateContext and its own block, so each object frees only its own memory.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

using System.Runtime.InteropServices.ComTypes;

namespace talvira
{
    internal class CertificateInfo : IStreamBlob, System.ICloneable, IDisposable
    {
        /// <summary>
        /// Built by Initialize and passed by reference to each CryptSignMessage call. Its ᜆ member
        /// points to a CoTaskMem block owned by this instance and released in Dispose.
        /// </summary>
        private da signPara;
        private int version;
        private byte[] data;
        private string issuer;
        private string subject;
        private IntPtr handle;
        /// <summary>
        /// Zero means the size has not been computed yet; GetSignatureSize fills this field and
        /// caches it.
        /// </summary>
        private uint signatureSize;
        private DateTime modifiedAt;
        private DateTime createdAt;
        private bool disposed;

        /// <summary>
        /// 获取版本
        /// </summary>
        public int Length()
        {
            return version;
        }

        public byte[] Data()
        {
            return data;
        }

        /// <summary>
        /// 获取证书的发行人
        /// </summary>
        public string Name()
        {
            return issuer;
        }

        /// <summary>
        /// 获取证书的主体
        /// </summary>
        public string Title()
        {
            return subject;
        }

        public DateTime ModifiedAt()
        {
            return modifiedAt;
        }

        public DateTime CreatedAt()
        {
            return createdAt;
        }

        /// <summary>
        /// 获取非托管数据的句柄
        /// </summary>
        protected internal IntPtr Handle()
        {
            return handle;
        }

        #region native
        public CertificateInfo(IntPtr certContext)
        {
            if (certContext == IntPtr.Zero)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("\x1302C\x91EA\x8082\x94AF\x57A4\x696D\x89A2\x94E3\x616C\x98E8\x8A6D\x951B\x8DDA\x65DB\x4934\x6CD6\x9112\x1D456\x3C24\x9A00\x5916\x6B69\x7B6C\x4C6E\x56CC\x533A\x5217\x81DE\x9052\x4B0D\x3496\x2200\x706D\x33B1\x701D\x7816\x3068\x7C2A\x53AF\x5A7E\x66D6\x5850\x4F62\x406A\x485B\x6036\x7A58\x53DD\x2056", 14));
            }
            Initialize(certContext);
        }

        public void Dispose()
        {
            // The disposed flag makes repeated Dispose calls do nothing, so the context and the
            // block are released at most once.
            if (!disposed)
            {
                if (handle != IntPtr.Zero)
                {
                    ត.CertFreeCertificateContext(Handle());
                }
                if (signPara.ᜆ != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(signPara.ᜆ);
                    signPara.ᜆ = IntPtr.Zero;
                }

                this.data = null;
                this.issuer = null;
                this.subject = null;

                disposed = true;
                GC.SuppressFinalize(this);
            }
        }

        protected internal uint GetSignatureSize()
        {
            // The size is only computed while the field is zero. If the native call leaves it at
            // zero, the next call tries again.
            if (signatureSize == 0)
            {
                // The size is measured on a placeholder message, which is the ASCII bytes of the
                // current directory path. SignMessage then reuses this size for whatever messages
                // it gets.
                string path = Environment.CurrentDirectory;
                byte[] pvData = Encoding.ASCII.GetBytes(path);
                int[] cbSize = new int[] { pvData.Length };
                IntPtr ptr = Marshal.AllocCoTaskMem(pvData.Length);

                Marshal.Copy(pvData, 0, ptr, pvData.Length);

                IntPtr[] ppbToBeSigned = new IntPtr[] { ptr };


                // The output pointer is IntPtr.Zero and signatureSize is passed by reference, so
                // whatever value the call writes there becomes the cached size.
                ត.CryptSignMessage(ref signPara, true, 1, ppbToBeSigned, cbSize, IntPtr.Zero, ref signatureSize);


                Marshal.FreeCoTaskMem(ptr);
            }
            return signatureSize;
        }

        /// <summary>
        /// 签名
        /// </summary>
        /// <param name="messages">需要签名的消息</param>
        /// <returns>已签名的消息</returns>
        protected internal byte[] SignMessage(byte[][] messages)
        {
            if (messages != null)
            {
                // Each message is copied into its own CoTaskMem block because the call takes an
                // array of pointers plus a parallel array of lengths. For example, messages of 10
                // and 20 bytes give cbSize {10, 20}.
                uint size = GetSignatureSize();
                IntPtr ptr;
                int signerCount = messages.Length;
                byte[] buffer = new byte[size];
                IntPtr[] ppbToBeSigned = new IntPtr[signerCount];
                int[] cbSize = new int[signerCount];
                int j = 0;

                for (int i = 0; i < signerCount; i++)
                {
                    byte[] message = messages[i];
                    IntPtr messagePtr = Marshal.AllocCoTaskMem(message.Length);
                    Marshal.Copy(message, 0, messagePtr, message.Length);
                    ppbToBeSigned[i] = messagePtr;
                    cbSize[i] = message.Length;
                }

                ptr = Marshal.AllocCoTaskMem((int)size);
                // On success, size is updated by reference and only that many bytes are copied, so
                // the tail of buffer stays zero if size shrank. On failure the method returns
                // null.
                if (ត.CryptSignMessage(ref signPara, true, (uint)signerCount, ppbToBeSigned, cbSize, ptr, ref size))
                    Marshal.Copy(ptr, buffer, 0, (int)size);
                else
                    buffer = null;


                for (j = 0; j < signerCount; j++)
                {
                    Marshal.FreeCoTaskMem(ppbToBeSigned[j]);
                }

                Marshal.FreeCoTaskMem(ptr);
                return buffer;

            }

            // Reached only when messages is null.
            throw new Exception(EvoPdf.ViewerPreferences.DecryptString("\x1302C\x91EA\x8082\x94AF\x57A4\x696D\x89A2\x94E3\x616C\x98E8\x8A6D\x951B\x8DDA\x65DB\x4934\x6CD6\x9112\x1D456\x3C24\x9A00\x5916\x6B69\x7B6C\x4C6E\x56CC\x533A\x5217\x81DE\x9052\x4B0D\x3496\x2200\x706D\x33B1\x701D\x7816\x3068\x7C2A\x53AF\x5A7E\x66D6\x5850\x4F62\x406A\x485B\x6036\x7A58\x53DD\x2056", 0));
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Initialize(IntPtr certContext)
        {
            // The pointer is stored as given, not duplicated, so this instance frees it in
            // Dispose.
            handle = certContext;
            cy structure
               = (cy)Marshal.PtrToStructure(certContext, typeof(cy));

            dg certificateInfo
                = (dg)Marshal.PtrToStructure(structure.ᜃ, typeof(dg));
            version = (int)certificateInfo.ᜀ;

            // The raw bytes are copied into a managed array, so Data() does not depend on native
            // memory.
            data = new byte[certificateInfo.ᜁ.ᜀ];
            Marshal.Copy(certificateInfo.ᜁ.ᜁ, data, 0, data.Length);

            string dwEncodingType = certificateInfo.ᜂ.ᜀ;

            issuer = DecodeName(certificateInfo.ᜃ);
            subject = DecodeName(certificateInfo.ᜆ);
            createdAt = FileTimeToDateTime(certificateInfo.ᜄ);
            modifiedAt = FileTimeToDateTime(certificateInfo.ᜅ);
            // signPara is rebuilt from scratch. ᜀ gets the marshalled size of da, ᜂ gets the
            // handle, and ᜃ.ᜀ gets the string read from certificateInfo.ᜂ.ᜀ. The other pointer and
            // count members are zeroed, except ᜁ and ᜅ.
            this.signPara = default(da);
            this.signPara.ᜀ = (uint)Marshal.SizeOf(typeof(da));
            this.signPara.ᜁ = 0x00010001;
            this.signPara.ᜂ = this.handle;

            this.signPara.ᜃ.ᜀ = dwEncodingType;
            this.signPara.ᜃ.ᜁ.ᜀ = 0;
            this.signPara.ᜄ = new IntPtr(0);
            this.signPara.ᜅ = 1;

            // The block is sized for one IntPtr and holds the handle. Dispose frees this block and
            // Clone replaces it.
            this.signPara.ᜆ = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(IntPtr)));
            Marshal.StructureToPtr(handle, this.signPara.ᜆ, true);
            this.signPara.ᜇ = 0;
            this.signPara.ᜈ = new IntPtr(0);
            this.signPara.ᜉ = 0;
            this.signPara.ᜊ = new IntPtr(0);

            this.signPara.ᜋ = 0;
            this.signPara.ᜌ = new IntPtr(0);
            this.signPara.ᜍ = 0;
            this.signPara.ᜎ = 0;
        }
        #endregion

        private DateTime FileTimeToDateTime(System.Runtime.InteropServices.ComTypes.FILETIME fileTime)
        {
            di systemTime = default(di);
            // The FILETIME is marshalled into a temporary block because the conversion call takes
            // a pointer.
            IntPtr intPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(System.Runtime.InteropServices.ComTypes.FILETIME)));
            Marshal.StructureToPtr(fileTime, intPtr, true);
            Kernel32Native.FileTimeToSystemTime(intPtr, ref systemTime);
            // Seven fields of systemTime feed the DateTime, skipping ᜂ. If every field stays zero,
            // the constructor throws ArgumentOutOfRangeException. The result has
            // DateTimeKind.Unspecified.
            DateTime now = new DateTime((int)systemTime.ᜀ, (int)systemTime.ᜁ, (int)systemTime.ᜃ, (int)systemTime.ᜄ, (int)systemTime.ᜅ, (int)systemTime.ᜆ, (int)systemTime.ᜇ);
            Marshal.FreeCoTaskMem(intPtr);
            return now;
        }

        private string DecodeName(ElementNode nameBlob)
        {
            string result;

            IntPtr intPtr = IntPtr.Zero;
            int lpcb = 0;

            // The first call passes a zero buffer with lpcb 0 and reads back lpcb. The second call
            // repeats the same arguments with an AllocHGlobal buffer of that many bytes.
            ត.CryptDecodeObject(65537u, new IntPtr(7), nameBlob.ᜁ, nameBlob.ᜀ, 0u, intPtr, ref lpcb);
            intPtr = Marshal.AllocHGlobal(lpcb);
            // hglobal keeps the allocated address because intPtr is reused below to walk the
            // entries.
            IntPtr hglobal = intPtr;
            ត.CryptDecodeObject(65537u, new IntPtr(7), nameBlob.ᜁ, nameBlob.ᜀ, 0u, intPtr, ref lpcb);
            df structure = (df)Marshal.PtrToStructure(intPtr, typeof(df));


            string text = string.Empty;
            intPtr = structure.ᜁ;
            de aPkt = default(de);
            int num = 0;
            while ("2.5.4.3" != text && num != (int)structure.ᜀ)
            {
                dd structure2 = (dd)Marshal.PtrToStructure(intPtr, typeof(dd));
                aPkt = (de)Marshal.PtrToStructure(structure2.ᜁ, typeof(de));
                text = aPkt.ᜀ;

                intPtr = new IntPtr(intPtr.ToInt64() + Marshal.SizeOf((object)structure2));
                num++;
            }

            byte[] value = new byte[aPkt.ᜂ.ᜀ];
            // With a count of zero the loop never runs and aPkt stays default with length 0, so
            // the method returns null after freeing the buffer.
            if (value.Length == 0)
            {
                Marshal.FreeHGlobal(hglobal);
                return null;
            }
            Marshal.Copy(aPkt.ᜂ.ᜁ, value, 0, value.Length);

            // Type 4 goes through ConversionHelper.BytesToString and types 12 and 13 are read as
            // UTF-16 little-endian. Any other type yields an empty string, not null.
            if (aPkt.ᜁ == 4)
            {
                result = ConversionHelper.BytesToString(value);
            }
            else if (aPkt.ᜁ == 12 || aPkt.ᜁ == 13)
            {
                result = Encoding.Unicode.GetString(value, 0, value.Length);
            }
            else
            {
                result = string.Empty;
            }

            Marshal.FreeHGlobal(hglobal);
            return result;
        }

        #region ICloneable 成员

        /// <summary>
        /// 复制证书对象
        /// </summary>
        /// <returns>返回新的对象</returns>
        public object Clone()
        {
            CertificateInfo x509Certificate = default(CertificateInfo);
            // MemberwiseClone copies signPara including its ᜆ pointer. The following lines give
            // the clone its own handle and its own block, so two Dispose calls do not free the
            // same memory.
            x509Certificate = (MemberwiseClone() as CertificateInfo);
            x509Certificate.handle = ត.CertDuplicateCertificateContext(handle);


            x509Certificate.signPara.ᜆ = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(IntPtr)));
            Marshal.StructureToPtr(x509Certificate.handle, x509Certificate.signPara.ᜆ, true);


            // The bytes are copied into a new array so the two objects do not share data. issuer
            // and subject are shared, since strings are immutable.
            x509Certificate.data = new byte[data.Length];
            this.data.CopyTo(x509Certificate.data, 0);
            return x509Certificate;
        }

        #endregion
    }
}
