/*
 * Builds chat repositories for a given database path. Every repository it creates gets the same
 * crypt object that was passed to the constructor, and that object may be null.
 */
using System;
using Velrovo.IXNERO.ChatBase.Data;

namespace Velrovo.IXNERO.ChatBase.Protocol.Xmpp.Data
{
    public class ChatRepositoryFactory : IChatRepositoryFactory
    {
        private IDataCrypt m_dataCrypt;

        public ChatRepositoryFactory(IDataCrypt? crypt)
        {
            m_dataCrypt = crypt;
        }

        public IChatRepository CreateRepository(string dbPath)
        {
            try
            {
                return new ChatRepository(dbPath, m_dataCrypt);
            }
            catch(Exception e)
            {

            }

            // Reached only when the ChatRepository constructor throws; the exception is dropped
            // and the caller gets null instead.
            return null;
        }
    }
}
