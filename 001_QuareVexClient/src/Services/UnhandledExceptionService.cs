/*
 * Two logging sinks that react only to log entries carrying an exception, ignoring level, message
 * and scopes. UnhandledExceptionSender turns each such entry into an UnhandledExceptionThrown
 * event for in-app subscribers. UnhandledExceptionProvider hands out loggers that send the
 * exception to Raygun in the background.
 */
using System;
using System.Security.Claims;
using Microsoft.Extensions.Logging;
using Mindscape.Raygun4Net;
using QuareVex.Shared.Config.Settings;

namespace QuareVex.Client.Services
{
    public class UnhandledExceptionSender : ILogger, IUnhandledExceptionSender
    {
        public event EventHandler<Exception> UnhandledExceptionThrown;

        public IDisposable BeginScope<TState>(TState state) => null;

        public bool IsEnabled(LogLevel logLevel) => true;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            // Entries without an exception are dropped at any level, so a plain error message
            // raises no event.
            if (exception is null)
            {
                return;
            }

            // With no subscribers, the null-conditional call does nothing.
            UnhandledExceptionThrown?.Invoke(this, exception);
        }
    }

    public class UnhandledExceptionProvider : ILoggerProvider
    {
        public UnhandledExceptionProvider(ClientAppSettings settings)
        {
            _settings = settings;
        }
        private readonly ClientAppSettings _settings;

        public ILogger CreateLogger(string categoryName)
        {
            // Builds a new logger, and with it a new RaygunClient, for each category name
            // requested.
            return new UnhandledExceptionLogger(_settings);
        }

        public void Dispose() { }

        public class UnhandledExceptionLogger : ILogger
        {
            public UnhandledExceptionLogger(ClientAppSettings settings)
            {
                Raygun = new RaygunClient(settings.RaygunSettings.ApiKey);
            }
            RaygunClient Raygun { get; }

            public bool IsEnabled(LogLevel logLevel) => true;

            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
            {
                if (exception is null)
                {
                    return;
                }

                // Fire-and-forget: Log returns without waiting for the send to finish.
                Raygun.SendInBackground(exception);
            }

            public IDisposable BeginScope<TState>(TState state)
            {
                // Scopes carry no state here. The empty disposable lets using blocks around
                // BeginScope work unchanged.
                return new NoopDisposable();
            }
            private class NoopDisposable : IDisposable
            {
                public void Dispose() { }
            }
        }
    }
}
