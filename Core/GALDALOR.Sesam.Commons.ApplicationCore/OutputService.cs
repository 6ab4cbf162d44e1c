/*
 * Captures everything written through Trace and Console into one shared text buffer and announces
 * each change on the event aggregator. The constructor installs a trace listener and replaces
 * Console.Out with an auto-flushing writer over a write-only stream. Both routes feed AppendOutput
 * or AppendOutputLine, which drop hidden messages, trim the buffer, append under a lock and
 * publish an Added message. Clear empties the buffer and publishes Cleared, and Output returns the
 * current text as a new string.
 */
using System;
using System.IO;
using System.Text;
using OBBEBEX.Sigma.Scripting.Core;

namespace GALDALOR.Sesam.Commons.ApplicationCore
{
	public class OutputService : IOutputService
	{
		private readonly IEventAggregator eventAggregator;

		private StringBuilder outputBuilder;

		public bool ActivateOutputView { private get; set; }

		public string Output
		{
			get
			{
				lock (outputBuilder)
				{
					return outputBuilder.ToString();
				}
			}
		}

		public OutputService(IEventAggregator eventAggregator)
		{
			this.eventAggregator = eventAggregator;
			outputBuilder = new StringBuilder();
			LocalTraceListener trace = new LocalTraceListener(this);
			// Adding to the global Trace.Listeners means every Trace write in the process also
			// lands here, alongside any other registered listeners.
			System.Diagnostics.Trace.Listeners.Add(trace);
			LocalStream localStream = new LocalStream(this);
			// AutoFlush pushes each Console write straight into LocalStream.Write, so text reaches
			// the buffer without waiting for the writer's buffer to fill.
			StreamWriter consoleStreamWriter = new StreamWriter(localStream)
			{
				AutoFlush = true
			};
			Console.SetOut(consoleStreamWriter);
			ActivateOutputView = true;
		}

		public void Clear()
		{
			lock (outputBuilder)
			{
				outputBuilder.Clear();
			}
			PublishChangedMessage(OutputChangeType.Cleared);
		}

		/// <summary>
		/// Appends the output and forces the new text to be visible on the screen
		/// </summary>
		private void AppendOutput(string message)
		{
			if (HideMessage(message))
			{
				return;
			}

			// Trimming runs before the append, so the buffer can exceed 100000 characters by up to
			// one message until the next append.
			TruncateOutput();
			lock (outputBuilder)
			{
				outputBuilder.Append(message);
			}
			PublishChangedMessage(OutputChangeType.Added);
		}

		private void AppendOutputLine(string message)
		{
			if (HideMessage(message))
			{
				return;
			}

			TruncateOutput();
			lock (outputBuilder)
			{
				outputBuilder.AppendLine(message);
			}
			PublishChangedMessage(OutputChangeType.Added);
		}

		private bool HideMessage(string message)
		{
			// A message with this prefix is dropped entirely: it is neither stored nor announced.
			return message.StartsWith("OBBEBEX.One.TaskExecution:");
		}

		private void PublishChangedMessage(OutputChangeType type)
		{
			// Each message carries the current ActivateOutputView value, which only outside code
			// can change because its getter is private.
			eventAggregator.Publish(new OutputChangedMessage(type, ActivateOutputView));
		}

		// Write-only stream that redirects written text to the output service.
		// Flush is a no-op.
		private class LocalStream : Stream
		{
			private readonly OutputService outputService;

			public LocalStream(OutputService outputService)
			{
				this.outputService = outputService;
			}

			public override bool CanRead
			{
				get { return false; }
			}

			public override bool CanSeek
			{
				get { return false; }
			}

			public override bool CanWrite
			{
				get { return true; }
			}

			public override long Length
			{
				get { throw new NotSupportedException(); }
			}

			public override long Position
			{
				get
				{
					throw new NotSupportedException();
				}
				set
				{
					throw new NotSupportedException();
				}
			}

			public override void Flush()
			{
			}

			public override int Read(byte[] buffer, int offset, int count)
			{
				throw new NotSupportedException();
			}

			public override long Seek(long offset, SeekOrigin origin)
			{
				throw new NotSupportedException();
			}

			public override void SetLength(long value)
			{
				throw new NotSupportedException();
			}

			public override void Write(byte[] buffer, int offset, int count)
			{
				// The bytes come from the StreamWriter, which defaults to UTF-8, so decoding them
				// as UTF-8 here restores the written text.
				string message = Encoding.UTF8.GetString(buffer, offset, count);
				outputService.AppendOutput(message);
			}
		}

		private class LocalTraceListener : System.Diagnostics.TraceListener
		{
			private readonly OutputService outputService;

			public LocalTraceListener(OutputService outputService)
			{
				this.outputService = outputService;
			}

			public override void Write(string message)
			{
				outputService.AppendOutput(message);
			}

			public override void WriteLine(string message)
			{
				outputService.AppendOutputLine(message);
			}
		}

		private void TruncateOutput()
		{
			lock (outputBuilder)
			{
				// Example: at 100001 characters the first 50000 are removed, which leaves the
				// newest 50001.
				if (outputBuilder.Length > 100000)
				{
					outputBuilder = outputBuilder.Remove(0, 50000);
				}
			}
		}
	}
}
