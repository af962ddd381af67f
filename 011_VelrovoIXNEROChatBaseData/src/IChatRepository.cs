using System;
using System.Collections.Generic;

using Velrovo.IXNERO.ChatBase.Abstractions.Models;
using Velrovo.IXNERO.ChatBase.Data.Entities.Abstract;

namespace Velrovo.IXNERO.ChatBase.Data;

/// <summary>
/// Definiert den Contract für ein Repository, das für Chat- und Nachrichten-Speicher verantwortlich ist.
/// </summary>
public interface IChatRepository : IDisposable
{
    #region Messages

    /// <summary>
    /// Looks up one message by its own id, not by chat.
    /// </summary>
    IChatMessageDataHolder GetChatMessage(string messageId);

    /// <summary>
    /// Gibt alle Nachrichten aus einem bestimmten Chat zurück.
    /// </summary>
    /// <param name="chatId">The chat identifier</param>
    /// <param name="descending">Sort descending (newest first)</param>
    /// <param name="count">Anzahl der Datensätze</param>
    /// <param name="offset">Versatz</param>
    /// <returns>Die Nachrichten aus dem Chat.</returns>
    IEnumerable<IChatMessageDataHolder> GetChatMessages(string chatId, bool descending = false, int? count = null,
        int? offset = null);

    /// <summary>
    /// Fügt eine neue Nachricht zu einem Chat hinzu.
    /// </summary>
    /// <param name="chatId">The chat identifier</param>
    /// <param name="message">Die hinzuzufügende Nachricht.</param>
    /// <param name="timeStamp">Der Zeitstempel der Nachricht.</param>
    /// <param name="isReadonly">Gibt an, ob die Nachricht als Nur-Lese-Version gebaut wurde oder nicht</param>
    /// <param name="isArchive">Gibt an, ob die Nachricht als Archiv-Nachricht gespeichert werden soll</param>
    void AddChatMessage(string chatId, IMessage message, DateTime timeStamp, bool isReadonly, bool isArchive = false);

    /// <summary>
    /// Entfernt alle Fensterpositionen.
    /// </summary>
    void ResetWindowPositions();

    #endregion

    #region Chats

    /// <summary>
    /// Überprüft, ob ein Chat mit einer bestimmten ID existiert.
    /// </summary>
    /// <param name="chatId">The chat identifier</param>
    /// <returns>true, wenn der Chat existiert; andernfalls false.</returns>
    bool ChatExists(string chatId);

    /// <summary>
    /// Liest die Chat-ID eines Kontaktes anhand der UID
    /// </summary>
    string GetChatIdFromUid(string uid);

    /// <summary>
    /// Fügt einen neuen Chat dem Repository hinzu.
    /// </summary>
    /// <param name="chatId">The chat identifier</param>
    /// <param name="chatPartners">Die Chat-Teilnehmer.</param>
    /// <param name="isGroup">Gibt an, ob es sich um einen Gruppenchat handelt.</param>
    /// <param name="chatName">Der Name des Chats.</param>
    /// <param name="isArchive">Gibt an, ob der Chat im Archiv beibehalten werden soll</param>
    void AddChat(string chatId, IEnumerable<string> chatPartners, bool isGroup, string? chatName = null,
        bool isArchive = false);

    /// <summary>
    /// Inkrementiert oder Löscht den Nachrichtenzähler eines Chats
    /// </summary>
    /// <param name="chatId">The chat identifier</param>
    /// <param name="resetCount"><para>false = Erhöhen um 1</para><para>true = Zurücksetzen auf 0</para></param>
    void IncrementOrResetResetCountChat(string chatId, bool resetCount = false);

    /// <summary>
    /// Ruft einen Chat anhand der Chat-ID ab.
    /// </summary>
    /// <param name="chatId">The chat identifier</param>
    /// <returns>Der gefundene Chat.</returns>
    IChatDataHolder GetChat(string chatId);

    /// <summary>
    /// Ruft alle Chats ab.
    /// </summary>
    /// <param name="includeEmptyMessageChats">
    /// Gibt an, ob Chats ohne Nachrichten eingeschlossen werden sollen.
    /// Standardmäßig werden alle Chats zurückgegeben.
    /// </param>
    /// <returns>Die gefundenen Chats.</returns>
    IEnumerable<IChatDataHolder> GetAllChats(bool includeEmptyMessageChats = true);

    /// <summary>
    /// Fügt einem Chat einen Teilnehmer hinzu.
    /// </summary>
    bool AddChatPartner(string chatId, string partnerId);

    /// <summary>
    /// Entfernt die Teilnehmer eines Chats, die nicht mehr teilnehmen.
    /// </summary>
    bool RemoveChatPartnerNotParticipating(string chatId, IEnumerable<string> memberIds);

    /// <summary>
    /// Liest die eingetragenen Chat-Teilnehmer eines Chats
    /// </summary>
    IEnumerable<IChatPartnerDataHolder> GetChatPartners(string chatId);


    /// <summary>
    /// Aktualisiert die Eigenschaften eines Chats.
    /// </summary>
    /// <param name="chatId">The chat identifier</param>
    /// <param name="lastDate">Das Datum der letzten Nachricht.</param>
    /// <param name="isReadOnly">Gibt an, ob der Chat schreibgeschützt ist.</param>
    /// <param name="isValid">Gibt an, ob der Chat aktiv ist.</param>
    void UpdateChat(string chatId, DateTime lastDate, bool isReadOnly, bool? isValid = null);

    /// <summary>
    /// Aktualisiert die Fenstereigenschaften eines Chats.
    /// </summary>
    /// <param name="chatId">The chat identifier</param>
    /// <param name="windowWidth">Breite des Fenster.</param>
    /// <param name="windowHeight">Höhe des Fensters</param>
    /// <param name="windowX">X-Position des Fensters.</param>
    /// <param name="windowY">Y-Position des Fensters.</param>
    /// <param name="isValid">Gibt an, ob der Chat aktiv ist.</param>
    void UpdateChatWindowParameters(string chatId, double windowWidth, double windowHeight, double windowX,
        double windowY, bool? isValid = null);

    /// <summary>
    /// Löscht einen Chat und alle zugehörigen Nachrichten.
    /// </summary>
    /// <param name="chatId">The chat identifier</param>
    void DeleteChat(string chatId);

    /// <summary>
    /// Löscht alle Chats und Nachrichten, die außerhalb des Archieve sind
    /// </summary>
    void RemoveNonArchiveMessages(DateTime from, DateTime to);

    #endregion

    #region Settings

    /// <summary>
    /// Ruft eine Einstellung mit dem angegebenen Namen ab.
    /// </summary>
    /// <param name="key">Key</param>
    string GetSetting(string key);

    /// <summary>
    /// Speichert eine Einstellung.
    /// </summary>
    /// <param name="key">Key</param>
    /// <param name="value">Value</param>
    void SetSetting(string key, string value);

    #endregion

    #region Database

    /// <summary>
    /// Löscht alle Daten aus der Datenbank
    /// </summary>
    void EraseDb();

    #endregion
}


/// <summary>
/// Definiert eine Factory-Schnittstelle für die Erstellung von Repository-Instanzen.
/// </summary>
public interface IChatRepositoryFactory
{
    /// <summary>
    /// Erstellt eine neue Instanz eines <see cref="IChatRepository"/>.
    /// </summary>
    /// <returns>Neue Repository-Instanz.</returns>
    IChatRepository CreateRepository(string dbPath);
}
