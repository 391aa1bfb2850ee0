/*
 * Adapts the SDK's InputStream or OutputStream to System.IO.Stream, so standard readers such as
 * the EndianFileReader in GridInfo can consume document files. Each constructor wraps one
 * direction only, and CanRead and CanWrite report which one is present. The stream is
 * forward-only: seeking, SetLength, Length and Position all throw NotSupportedException. The
 * wrapped streams report failure with a negative count, which Read and Write turn into
 * IOException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Quabenor.DesktopSDK.AFP;

namespace Quabenor.DesktopSDK.PenData
{
    public class ContainerStream : System.IO.Stream
    {
        private InputStream inputstream = null;
        private OutputStream outputstream = null;

        public ContainerStream(InputStream stream)
        {
            inputstream = stream;
        }

        public ContainerStream(OutputStream stream)
        {
            outputstream = stream;
        }

        #region Property Methods
        override public bool CanRead
        {
            get { return inputstream != null; }
        }

        override public bool CanSeek
        {
            get { return false; }
        }

        override public bool CanTimeout
        {
            get { return false; }
        }

        override public bool CanWrite
        {
            get { return outputstream != null; }
        }

        override public long Length
        {
            get { throw new System.NotSupportedException(); }
        }

        override public long Position
        {
            set{throw new System.NotSupportedException(); }
            get { throw new System.NotSupportedException(); }
        }
        #endregion

        #region Function Methods
        /// <summary>
        /// Closes whichever wrapped stream is present.
        /// </summary>
        public override void Close()
        {
            if(outputstream != null)
                outputstream.Close();
            if(inputstream != null)
                inputstream.Close();
        }

        /// <summary>
        /// Nothing is buffered in this class, so there is nothing to flush.
        /// </summary>
        public override void Flush()
        {
            return;
        }
        protected override void  Dispose(bool disposing)
        {
            inputstream.Dispose();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int bytesread = -1;
            if( CanRead)
            {
                // With offset 0 the caller's buffer is filled directly. Otherwise the data goes
                // through a temporary array of count bytes, which is then copied into buffer
                // starting at offset.
                if (offset == 0)
                    bytesread = inputstream.Read(buffer, count);
                else
                {
                    byte[] tempbuf = new byte[count];
                    bytesread = inputstream.Read(tempbuf, count);
                    tempbuf.CopyTo(buffer, offset);
                }
            }
            // Also reached on a write-side stream: bytesread stays -1, so Read throws instead of
            // returning.
            if (bytesread < 0)
                throw new IOException("Unable to read from stream err = " + bytesread);
        
            return bytesread;
       }

        public override long Seek(long offset, System.IO.SeekOrigin origin)
        {
            throw new System.NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new System.NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            int byteswrite = -1;
            // As in Read, a nonzero offset is handled by first copying count bytes from offset
            // into a temporary array, because the wrapped Write takes only a buffer and a count.
            if (CanWrite)
            {
                if (offset == 0)
                    byteswrite = outputstream.Write(buffer, count);
                else
                {
                    byte[] tempbuf = new byte[count];
                    Array.Copy(buffer, offset, tempbuf, 0, count);
                    byteswrite = outputstream.Write(tempbuf, count);
                }
            }
            // Calling Write on a read-side stream leaves byteswrite at -1 and throws.
            if (byteswrite < 0)
                throw new IOException("Unable to read from stream err = " + byteswrite);
        }
        #endregion
    }
}
