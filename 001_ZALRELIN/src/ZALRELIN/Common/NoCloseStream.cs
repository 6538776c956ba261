using System.IO;

namespace ZALRELIN.Common
{
    /// <summary>
    /// Passes every call on to another stream, except that closing it only flushes: the inner
    /// stream stays open for its owner.
    /// </summary>
    public class NoCloseStream : Stream
    {
        private readonly Stream baseStream;

        /// <summary>
        /// The inner stream is not checked here, so a null one fails at the first member used.
        /// </summary>
        public NoCloseStream(Stream baseStream)
        {
            this.baseStream = baseStream;
        }

        public override bool CanRead {
            get {
                return baseStream.CanRead;
            }
        }

        public override bool CanSeek {
            get {
                return baseStream.CanSeek;
            }
        }

        public override bool CanWrite {
            get {
                return baseStream.CanWrite;
            }
        }

        public override long Length {
            get {
                return baseStream.Length;
            }
        }

        public override long Position {
            get {
                return baseStream.Position;
            }
            // This moves the owner's cursor too, and so does every Read, Write and Seek.
            set {
                baseStream.Position = value;
            }
        }

        public override void Flush()
        {
            baseStream.Flush();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return baseStream.Read(buffer, offset, count);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return baseStream.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            baseStream.SetLength(value);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            baseStream.Write(buffer, offset, count);
        }

        /// <summary>
        /// The wrapper keeps no disposed flag, so calls made after disposal still reach the inner
        /// stream. Only a writable inner stream is flushed, which pushes buffered writes through
        /// without closing it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && baseStream.CanWrite)
            {
                baseStream.Flush();
            }
            base.Dispose(disposing);
        }
    }
}
