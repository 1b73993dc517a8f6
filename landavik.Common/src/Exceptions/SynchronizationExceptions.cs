using System;

namespace landavik.Common.Exceptions
{
    /// <summary>The user cancelled the synchronization.</summary>
    public class SynchronizationCanceledException : Exception
    {
    }

    /// <summary>Local changes could not be sent to the other side.</summary>
    public class UnableToSendDataToSynchronizationException : Exception
    {
    }

    /// <summary>The other side's data could not be fetched.</summary>
    public class UnableToGetDataToSynchronizationException : Exception
    {
    }

    /// <summary>A document could not be sent to the other side.</summary>
    public class UnableToSendDocumentToSynchronizationException : Exception
    {
    }

    /// <summary>A document could not be fetched from the other side.</summary>
    public class UnableToGetDocumentToSynchronizationException : Exception
    {
    }

    /// <summary>The other side's synchronization status could not be read.</summary>
    public class UnableToGetSynchronizationStatusException : Exception
    {
    }

    /// <summary>The other side speaks another synchronization version.</summary>
    public class SynchronizationVerException : Exception
    {
    }

    /// <summary>The two sides have different primary currencies.</summary>
    public class SynchronizationPrimaryCurrencyException : Exception
    {
    }

    /// <summary>No connection to the other side; the message is its address or "BadUser".</summary>
    public class UnableToMakeConnectionException : Exception
    {
        public UnableToMakeConnectionException(string message) : base(message)
        {
        }
    }
}
