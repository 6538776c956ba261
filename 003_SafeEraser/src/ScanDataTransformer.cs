/*
 * Converts device scan results exposed through ZALRELIN interfaces into the app's model items,
 * such as contacts, message sessions, call history, calendar entries, notes, photos, bookmarks,
 * voice memos and browser and keyboard data. Each Create method builds a new model object and
 * copies fields across, sometimes reformatting dates or joining lists into strings. Some
 * normal-data methods hand off to the deleted-data method with the same shape, so one mapping
 * serves both. CreateMessage is the involved path: it splits message text on a media marker with
 * SplitExt, builds each piece through CreateMsgItem, and records each attachment model against its
 * source in a dictionary the caller supplies.
 */
using System;
using ZALRELIN;
using System.Linq;
using MonoMac.Foundation;
using System.Collections.Generic;
using SafeEraser.Model;
using ZALRELIN.Device;

namespace SafeEraser
{
	/// <summary>
	/// The class holds no fields, so calls share no state and can run in any order; every method
	/// dereferences its argument at once.
	/// </summary>
	public static class ScanDataTransformer{
		/// <summary>
		/// Creates the deleted contact.
		/// </summary>
		/// <returns>The deleted contact.</returns>
		/// <param name="obj">Object.</param>
		public static ContactItem CreateDeletedContact(IDeletedContact obj){
			// Phones and Emails are copied as already-built values, unlike CreateContacts, which
			// assembles them from property lists.
			var contact = new ContactItem ();
			contact.FirstName = obj.FirstName;
			contact.MiddleName = obj.MiddleName;
			contact.LastName = obj.LastName;
			contact.ShowName = obj.ShowName;
			contact.Phone = obj.Phones;
			contact.PhoneCount = obj.PhonesCount;
			contact.Email = obj.Emails;
			contact.EmailCount = obj.EmailsCount;
			contact.Company = obj.Company;
			return contact;
		}
		/// <summary>
		/// Creates the deleted message.
		/// </summary>
		/// <returns>The deleted message.</returns>
		/// <param name="obj">Object.</param>
		public static MsgSessionItem CreateDeletedMessage(IThreadItem obj){
			// Walks SmsItems from last to first, so MsgItems come out in reverse of the source
			// order: items A, B, C give C, B, A. Attachments are not read here, so every message
			// gets HasAttachment false.
			var msgSessionItem = new MsgSessionItem ();
			msgSessionItem.SessionId = obj.Id;
			msgSessionItem.SessionName = obj.Threadname;
			msgSessionItem.LastSmsTime = obj.LastSmsTime.ToString ();
			msgSessionItem.Type = obj.Type;
			//暂时只是判断是否是群消息，并未实现消息列表分组
			bool group = false;
			// More than one participant address marks the session as a group, and the same flag is
			// stamped on every message below.
			if(obj.Addresses.Count>1){
				group = true;
			}

			// Declared outside the loop so the participant loop further down can reuse the
			// variable.
			MsgAddress msgAddress;

			/**计算消息数目*/
			var cnt = obj.SmsItems.Count;
			// i runs from cnt down to 1 and indexes i-1, so a thread with no SMS items adds
			// nothing.
			for(int i=cnt;i>0;i--){
				// A new item and address for each SMS, so each entry keeps its own data.
				var message = new MessageItem ();
				msgAddress = new MsgAddress ();
				var ismsItem = obj.SmsItems[i-1];
				message.MsgId = ismsItem.Id;
				message.ParentId = ismsItem.ThreadId;
				message.CreateTime = ismsItem.Createtime.ToString ();
				message.Type = ismsItem.Type;
				message.SentFromSelf = ismsItem.SendedByMe;
				message.SentSuccess = ismsItem.SendSuccess;
				message.group = group;

				msgAddress.Name = ismsItem.IAddress.Name;
				msgAddress.Phone = ismsItem.IAddress.Address;
				message.address = msgAddress;
				message.Subject = ismsItem.Subject;
				message.Text = ismsItem.Text;
				message.HasAttachment = false;
				msgSessionItem.MsgItems.Add (message);
			}

			// Participant addresses are added in source order and kept apart from each message's
			// own sender address.
			var listMsgAddress = obj.Addresses;
			foreach (var phoneAddress in listMsgAddress) {
				msgAddress = new MsgAddress ();
				msgAddress.Phone = phoneAddress.Address;
				msgAddress.Name = phoneAddress.Name;
				msgSessionItem.MsgAddresses.Add (msgAddress);
			}
			return msgSessionItem;
		}

	    /// <summary>
	    /// Creates the deleted call history.
	    /// </summary>
	    /// <returns>The deleted call history.</returns>
	    /// <param name="obj">Object.</param>
		public static CallHistoryItem CreateDeletedCallHistory(ICallHistory obj){
			var callHistoryItem = new CallHistoryItem ();

			callHistoryItem.Company = obj.Company;
			callHistoryItem.Name = obj.Name;
			callHistoryItem.Phone = obj.Phone;
			callHistoryItem.Date = obj.Date.ToString();
			callHistoryItem.CallHistoryType = obj.HistoryType;
			callHistoryItem.Duration = obj.Duration;
			return callHistoryItem;
		}
	    /// <summary>
	    /// Creates the deleted calendar reminder.
	    /// </summary>
	    /// <returns>The deleted calendar reminder.</returns>
	    /// <param name="obj">Object.</param>
		public static CalendarItem CreateDeletedCalendarReminder(IDeletedCalendarReminder obj){
			var calendaritem = new CalendarItem ();
			calendaritem.CreateTime = obj.CreateTime;
			calendaritem.StartTime = obj.StartTime;
			calendaritem.EndTime = obj.EndTime;
			// String == compares ordinally and case-sensitively, so only the exact names
			// "Birthdays" and "Reminders" are renamed; "birthdays" or any other list name passes
			// through unchanged.
			if (obj.List == "Birthdays") {
				calendaritem.List = "Calendar";
			} else if (obj.List == ("Reminders")) {
				calendaritem.List = ("App");
			} else {
				calendaritem.List = obj.List;
			}
			calendaritem.Title = obj.Title;
			calendaritem.Note = obj.Note;
			calendaritem.Locaton = obj.Location;
			calendaritem.IsReminder = obj.IsReminder;
			return calendaritem;
		}
		/// <summary>
		/// Creates the deleted notes.
		/// </summary>
		/// <returns>The deleted notes.</returns>
		/// <param name="obj">Object.</param>
		public static NoteItem CreateDeletedNotes(INote obj){
			// CreateNote calls this method, so any change here affects normal and deleted notes
			// alike.
			var noteItem = new NoteItem ();
			noteItem.Author = obj.Author;
			noteItem.Summary = obj.Summary;
			noteItem.CreateTime = obj.CreateTime.ToString ();
			noteItem.ModifiedTime = obj.ModifiedTime.ToString ();
			noteItem.Title = obj.Title;
			noteItem.Content = obj.Content;
			return noteItem;
		}
		/// <summary>
		/// Creates the deleted safari bookmark.
		/// </summary>
		/// <returns>The deleted safari bookmark.</returns>
		/// <param name="obj">Object.</param>
		public static BookmarkItem CreateDeletedSafariBookmark(IDeletedSafariBookMark obj){
			var bookmarkItem = new BookmarkItem ();
			bookmarkItem.FolderName = obj.FolderName;
			bookmarkItem.Name = obj.Name;
			bookmarkItem.URL = obj.Url;
			return bookmarkItem;
		}
		/// <summary>
		/// Creates the deleted photos.
		/// </summary>
		/// <returns>The deleted photos.</returns>
		/// <param name="obj">Object.</param>
		public static PhotoItem CreateDeletedPhotos(IDeletedPhoto obj){
			var photoItem = new PhotoItem ();
			photoItem.Name = obj.Name;
			photoItem.Path = obj.Path;
			// The date is assigned as is, with no ToString, unlike the other deleted-data mappers.
			photoItem.CreateTime = obj.Date;
			photoItem.Size = obj.Size;
			// Without a local copy, LocalPath falls back to the RawData folder under the bundle
			// resource path, which is already Contents/Resources.
			if (!string.IsNullOrEmpty (obj.localPath)) {
				photoItem.LocalPath = obj.localPath;
			}
			else{
				photoItem.LocalPath = NSBundle.MainBundle.ResourcePath + "/RawData/";
			}
			return photoItem;
		}
	    /// <summary>
	    /// Creates the deleted voice memo.
	    /// </summary>
	    /// <returns>The deleted voice memo.</returns>
	    /// <param name="obj">Object.</param>
		public static VoiceMemoItem CreateDeletedVoiceMemo(IDeletedVoiceMemo obj){
			// Only title, duration and a string form of the creation time are carried over.
			var voiceMemoItem = new VoiceMemoItem ();
			voiceMemoItem.Title = obj.Title;
			voiceMemoItem.Duration = obj.Duration;
			voiceMemoItem.Date = obj.CreateTime.ToString ();
			return voiceMemoItem;
		}

		#region normal data
		/// <summary>
		/// Creates the message.
		/// </summary>
		/// <returns>The message.</returns>
		/// <param name="obj">Object.</param>
		public static MsgSessionItem CreateMessage(IThreadItem obj, Dictionary<NSObject,object> mappingTable){
			// For each SMS, attachments are converted first and then the text is either split into
			// several MessageItems around media markers or kept as one item. Because
			// mappingTable.Add is used, an entry whose key is already in the dictionary throws;
			// each key here is a newly created MsgAttachment.
			var msgSessionItem = new MsgSessionItem ();
			msgSessionItem.SessionId = obj.Id;
			msgSessionItem.SessionName = obj.Threadname;
			msgSessionItem.LastSmsTime = obj.LastSmsTime.ToString ();
			msgSessionItem.Type = obj.Type;
			//暂时只是判断是否是群消息，并未实现消息列表分组
			bool isGroup = false;
			if(obj.Addresses.Count>1){
				isGroup = true;
			}
			// Unlike CreateDeletedMessage, SMS items are processed in their source order.
			foreach (ISmsItem ismsItem in obj.SmsItems) {
				//先保存附件 因为TEXT中可能包含附件 [图{MediaId}]
				var attchments = new List<MsgAttachment> ();
				foreach (IAttachment attachment in ismsItem.Attchments) {
					var phAttachment = new MsgAttachment ();
					phAttachment.AttachmentId = attachment.Id;
					phAttachment.ParentId = attachment.SmsId;
					phAttachment.CreateTime = attachment.CreateTime.ToString ();
					phAttachment.Path = attachment.Path;
					phAttachment.Name = attachment.NameInDev;
					phAttachment.BackupName = attachment.BackupName;
					phAttachment.Size = (int)attachment.Size;
					attchments.Add (phAttachment);
					// The table links each model attachment back to the device attachment it was
					// built from, for use by the caller.
					mappingTable.Add (phAttachment,attachment);
				}

				// The marker is rewritten into a longer separator before splitting, and the
				// Contains check with a string argument is ordinal.
				if(ismsItem.Text.Contains("[图{MediaId}]")){//短信内容中含有[图{MediaId}]
					//先将[图{MediaId}]替换成{{图:mediaid:MediaId}}
					string text = ismsItem.Text.Replace("[图{MediaId}]","{{图:mediaid:MediaId}}");
					//保存短信
					if (ismsItem.Subject != null) {
						// A non-empty subject becomes a separate item with no text, added ahead of
						// the text and attachment pieces; without a marker the subject stays on
						// the single message instead.
						if (ismsItem.Subject != string.Empty) {
							var pMessageItem = CreateMsgItem (ismsItem, isGroup);
							pMessageItem.Subject = ismsItem.Subject;
							pMessageItem.Text = null;
							pMessageItem.HasAttachment = false;
							msgSessionItem.MsgItems.Add (pMessageItem);
						}
					}
					// SplitExt keeps each separator as its own element, so text "hi" + separator +
					// "bye" splits into three pieces: "hi", the separator and "bye".
					var groupArr = text.SplitExt("{{图:mediaid:MediaId}}");
					int i = 0;
					foreach (var groupString in groupArr) {
						// Only separator pieces can contain the separator, because the split has
						// taken every occurrence out of the text pieces. The counter i pairs the
						// nth marker with the nth attachment in list order.
						if (groupString.Contains ("{{图:mediaid:MediaId}}")) {
							if(i< attchments.Count){
								var message = CreateMsgItem (ismsItem, isGroup);
								var attachment = attchments [i];
								message.Attachments.Add(attachment);
								i++;
								message.Subject = null;
								message.Text = null;
								message.HasAttachment = true;
								msgSessionItem.MsgItems.Add (message);
							}
							else{
								// Markers beyond the attachment count are handled in two ways:
								// with no attachments at all, each marker still adds an empty item
								// flagged HasAttachment; with some attachments, the extra markers
								// are dropped. For example, three markers and two attachments give
								// two attachment items.
								if(attchments.Count == 0){
									var message = CreateMsgItem (ismsItem, isGroup);
									message.Subject = null;
									message.Text = null;
									message.HasAttachment = true;
									msgSessionItem.MsgItems.Add (message);
								}
							}
						}
						else{
							//其他文本
							if(groupString != null && groupString != string.Empty){
								var message = CreateMsgItem (ismsItem, isGroup);
								message.Subject = null;
								message.Text = groupString;
								message.HasAttachment = false;
								msgSessionItem.MsgItems.Add (message);
							}
						}
					}
				}
				else{
					// Text without a marker becomes one item carrying both subject and text.
					var message = CreateMsgItem (ismsItem, isGroup);
					message.Subject = ismsItem.Subject;
					message.Text = ismsItem.Text;
					message.HasAttachment = false;
					msgSessionItem.MsgItems.Add (message);
				}
			}


			var listMsgAddress = obj.Addresses;
			foreach (var phoneAddress in listMsgAddress) {
				var msgAddress = new MsgAddress ();
				msgAddress.Phone = phoneAddress.Address;
				msgAddress.Name = phoneAddress.Name;
				msgSessionItem.MsgAddresses.Add (msgAddress);
			}
			return msgSessionItem;
		}
		/// <summary>
		/// Creates the call history.
		/// </summary>
		/// <returns>The call history.</returns>
		/// <param name="obj">Object.</param>
		public static CallHistoryItem CreateCallHistory(ICallHistory obj){
			return  CreateDeletedCallHistory (obj);
		}
		/// <summary>
		/// Creates the contacts.
		/// </summary>
		/// <returns>The contacts.</returns>
		/// <param name="obj">Object.</param>
		public static ContactItem CreateContacts(IContact obj){
			// ShowName puts a slash after each part present before the given name: family "Li"
			// plus given "Ming" gives "Li/Ming", and family "Li" alone gives "Li/".
			var contact = new ContactItem ();
			var showName = string.Empty;
			if (!string.IsNullOrEmpty(obj.FamilyName)) {
				showName = obj.FamilyName + "/";
			}
			if (!string.IsNullOrEmpty (obj.MiddleName)) {
				showName = showName + obj.MiddleName + "/";
			}
			if (!string.IsNullOrEmpty (obj.GivenName)) {
				showName = showName + obj.GivenName;
			}
			contact.FirstName = obj.GivenName;
			contact.MiddleName = obj.MiddleName;
			contact.LastName = obj.FamilyName;
			contact.ShowName = showName;
			string phoneString = string.Empty;
			// Each non-empty number is followed by ";\n", and the final two characters are cut
			// off, so "1" and "2" give "1;\n2".
			foreach (IContactNormalProperty phone in obj.PhoneNumbers) {
				if (!string.IsNullOrEmpty (phone.Value)) {
					phoneString =phoneString+ phone.Value + ";\n";
				}
			}
			if (!string.IsNullOrEmpty(phoneString) ) {
				phoneString = phoneString.Substring (0,phoneString.Length-2);
			}
			contact.Phone = phoneString;
			// The count covers all entries, including empty ones, so three numbers with one empty
			// give PhoneCount 3 but only two numbers in the string.
			contact.PhoneCount = obj.PhoneNumbers.Count;
			string emailString = string.Empty;
			foreach (IContactNormalProperty email in obj.Emails) {
				if (!string.IsNullOrEmpty (email.Value)) {
					emailString =emailString+ email.Value + ";\n";
				}
			}
			if (!string.IsNullOrEmpty(emailString) ) {
				emailString = emailString.Substring (0,emailString.Length-2);
			}
			contact.Email = emailString;
			contact.EmailCount = obj.Emails.Count;
			string companyString = string.Empty;
			// Company names are joined with no separator, so two organizations run together in one
			// string.
			foreach (IOrganizationProperty organization in obj.Organizations) {
				if(!string.IsNullOrEmpty(organization.Company)){
					companyString += organization.Company;
				}
			}
			contact.Company = companyString;
			return contact;
		}
		/// <summary>
		/// Creates the reminder.
		/// </summary>
		/// <returns>The reminder.</returns>
		/// <param name="obj">Object.</param>
		public static CalendarItem CreateReminder(IReminder obj){
			// Only title and note are set; times, list and reminder flag keep their defaults.
			var reminder = new CalendarItem ();
			reminder.Title = obj.Title;
			reminder.Note = obj.Note;
			return reminder;
		}
		/// <summary>
		/// Creates the note.
		/// </summary>
		/// <returns>The note.</returns>
		/// <param name="obj">Object.</param>
		public static NoteItem CreateNote(INote obj){
			return CreateDeletedNotes (obj);
		}

		/// <summary>
		/// Creates the photo.
		/// </summary>
		/// <returns>The photo.</returns>
		/// <param name="obj">Object.</param>
		public static PhotoItem CreatePhoto(IPhoto obj){
			var photo = new PhotoItem ();
			photo.Name = obj.FileName;
			photo.Path = obj.Path;
			var date = obj.AddedTime;
			// Date parts are not zero-padded, so minute 5 is written as "5", not "05".
			photo.CreateTime = string.Format ("{0}年{1}月{2}日{3}时{4}分{5}秒", date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second);
			date = obj.ModifiedTime;
			photo.ModifiedTime = string.Format ("{0}年{1}月{2}日{3}时{4}分{5}秒", date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second);
			photo.Size = (int)obj.Size;
			photo.Duration = obj.Duration;

			return photo;
		}


		/// <summary>
		/// Creates the Browser history.
		/// </summary>
		/// <returns>The Browser history.</returns>
		/// <param name="obj">Object.</param>
		public static SafariHistoryItem CreateBrowserHistory(IBrowserHistory obj){
			// The visit date is turned into a string with ToString, and page name and URL are
			// copied directly.
			var browserHistory = new SafariHistoryItem ();
			browserHistory.Name = obj.PageName;
			browserHistory.Date = obj.Date.ToString ();
			browserHistory.URL = obj.Url;
			return browserHistory;
		}

		/// <summary>
		/// Creates the calendar.
		/// </summary>
		/// <returns>The calendar.</returns>
		/// <param name="obj">Object.</param>
		public static NSObject CreateCalendar(ICalendar obj){
			return NSNumber.FromInt16(1);
		}
		/// <summary>
		/// Creates the Browser cache.
		/// </summary>
		/// <returns>The Browser cache.</returns>
		/// <param name="obj">Object.</param>
		public static SafariCacheItem CreateBrowserCache(IBrowserCache obj){
			// Size and device path are copied as given, and the creation time is stored as a
			// string.
			var browsercacheItem = new SafariCacheItem ();
			browsercacheItem.Name = obj.Name;
			browsercacheItem.Date = obj.CreateTime.ToString ();
			browsercacheItem.Size = obj.Size;
			browsercacheItem.DevPath = obj.DevPath;
			return browsercacheItem;
		}
		/// <summary>
		/// Creates the Browser cookie.
		/// </summary>
		/// <returns>The Browser cookie.</returns>
		/// <param name="obj">Object.</param>
		public static SafariCookieItem CreateBrowserCookie(IBrowserCookie obj){
			// Only the page title and URL are carried over.
			var browsercookieItem = new SafariCookieItem ();
			browsercookieItem.PageTitle= obj.PageTitle;
			browsercookieItem.PageURL = obj.PageUrl;
			return browsercookieItem;

		}
		/// <summary>
		/// Creates the keyboard record.
		/// </summary>
		/// <returns>The keyboard record.</returns>
		/// <param name="obj">Object.</param>
		public static KeyBoardCacheItem CreateKeyboardRecord(IKeyboardRecord obj){
			// All four keyboard fields are copied one-to-one.
			var keyboardcacheItem = new KeyBoardCacheItem ();
			keyboardcacheItem.DBFileName = obj.DBFileName;
			keyboardcacheItem.Input = obj.Input;
			keyboardcacheItem.Times = obj.Times;
			keyboardcacheItem.Words = obj.Words;
			return  keyboardcacheItem;
		}

		/// <summary>
		/// Creates the contact.
		/// </summary>
		/// <returns>The contact.</returns>
		/// <param name="obj">Object.</param>
		public static ContactItem CreateContact(IContact obj){
			// Sets only the name fields, so phone, email and company keep their defaults, unlike
			// CreateContacts.
			var contact = new ContactItem ();
			contact.FirstName = obj.GivenName;
			contact.MiddleName = obj.MiddleName;
			contact.LastName = obj.FormalName;
			contact.ShowName = obj.FullName;
			return contact;
		}
		

		/// <summary>
		/// Creates the message item.
		/// </summary>
		/// <returns>The msg item.</returns>
		/// <param name="smsItem">Sms item.</param>
		public static MessageItem CreateMsgItem(ISmsItem smsItem, bool isGroup){
			// Fills the header fields shared by every piece of one SMS; Subject, Text,
			// HasAttachment and Attachments are left to the caller. Each call creates its own
			// MsgAddress from the SMS sender.
			var message = new MessageItem ();
			message.MsgId = smsItem.Id;
			message.ParentId = smsItem.ThreadId;
			message.CreateTime = smsItem.Createtime.ToString ();
			message.Type = smsItem.Type;
			message.SentFromSelf = smsItem.SendedByMe;
			message.SentSuccess = smsItem.SendSuccess;
			message.group = isGroup;
			var msgAddress = new MsgAddress ();
			msgAddress.Name = smsItem.IAddress.Name;
			msgAddress.Phone = smsItem.IAddress.Address;
			message.address = msgAddress;
			return message;
		}
		#endregion

		/// <summary>
		/// Splits the ext.
		/// </summary>
		/// <returns>The ext.</returns>
		/// <param name="sourceString">Source string.</param>
		/// <param name="splitString">Split string.</param>
		public static string[] SplitExt(this string sourceString,string splitString){
			// Repeatedly takes the text before the first occurrence of splitString, stores that
			// text followed by splitString, and continues with the remainder. The remainder is
			// always added last, so k occurrences yield 2k+1 elements. For example, "a|b|" split
			// on "|" gives "a", "|", "b", "|", "".
			var stringArr = new List<string> ();
			var tempStr = string.Empty;
			while(sourceString.IndexOf(splitString)>-1){
				//截取有用部分
				tempStr = sourceString.Substring (0, sourceString.IndexOf (splitString));
				//删除没用部分
				sourceString = sourceString.Substring (sourceString.IndexOf (splitString) + splitString.Length);
				//保存
				stringArr.Add (tempStr);
				stringArr.Add (splitString);
			}
			stringArr.Add (sourceString);
			return stringArr.ToArray ();

		}

	}
}
