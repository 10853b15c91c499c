/*
 * Releases connection info at most once through the dispose pattern, and treats connections as
 * equal when their device names match, so hashing and equality agree.
 */
using System;
using Vector.VTP.Control;

namespace Vector.VTP.ControlPlugin.Services.Models
{
	public abstract class Connection : IEquatable<Connection>, IDisposable
	{
		private bool disposed;

		public static readonly Connection Empty = new NoConnection();

		public abstract string DeviceName { get; }
		public string Name { get; private set; }
		public IConnectionInfo Info { get; private set; }

		protected Connection()
		{

		}

		protected Connection(string name, IConnectionInfo info)
		{
			Name = name;
			Info = info;
		}

		~Connection()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposed) return;
			// When called from the finalizer, disposing is false, so Info is left alone.
			if (disposing && Info != null)
			{
				Info.Release();
			}
			disposed = true;
		}

		public bool Equals(Connection other)
		{
			if (other == null) return false;
			if (ReferenceEquals(this, other)) return true;

			// Two connections with the same DeviceName are equal even if their Name or Info
			// differ; GetHashCode uses the same key.
			return DeviceName.Equals(other.DeviceName);
		}

		public override int GetHashCode()
		{
			return DeviceName.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as Connection);
		}

	}
}
