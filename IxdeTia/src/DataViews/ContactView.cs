/*
 * Converts contacts between stored MoonBoardUser entities, MoonBoardUserView objects and this flat
 * view, and saves them. FromEntity and FromMoonBoardUserView build views, and ToMoonBoardUserView
 * goes the other way, mapping this view's UserId to the user view's Id. Update looks contacts up
 * by UserId, not Id: it updates the matching stored row or inserts a new one.
 */
using System.Linq;
using IxdeTia;
using IxdeTia.Shared;
using IxdeTia.Shared.Views;
using IxdeTia.Data.Entities;
using IxdeTia.Extensions;

namespace IxdeTia.DataViews
{
    public class ContactView
    {
        public int Id { get; set; }
        public string UserId { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string Nickname { get; set; }
        public ContactStatus Status { get; set; }

        public static ContactView FromEntity(MoonBoardUser c)
        {
            return new ContactView
            {
                Id = c.Id,
                UserId = c.UserId,
                Firstname = c.Firstname,
                Lastname = c.Lastname,
                Nickname = c.Nickname,
                Status = c.Status
            };
        }

        /// <summary>
        /// Leaves Status unset; the two-argument overload adds a status.
        /// </summary>
        public static MoonBoardUserView ToMoonBoardUserView(ContactView c)
        {
            return new MoonBoardUserView
            {
                Id = c.UserId,
                Firstname = c.Firstname,
                Lastname = c.Lastname,
                Nickname = c.Nickname
            };
        }
        public static MoonBoardUserView ToMoonBoardUserView(ContactView c, ContactStatus status)
        {
            var temp = ToMoonBoardUserView(c);
            temp.Status = status;

            return temp;
        }

        /// <summary>
        /// Id stays 0 because the user view carries only the string user id; Update later finds or
        /// creates the row by UserId.
        /// </summary>
        public static ContactView FromMoonBoardUserView(MoonBoardUserView userView)
        {
            return new ContactView
            {
                UserId = userView.Id,
                Firstname = userView.Firstname,
                Lastname = userView.Lastname,
                Nickname = userView.Nickname,
                Status = userView.Status
            };
        }

        public void Update()
        {
            var entity = App.Workunit.ContactRepository.First(it => it.UserId == UserId);
            // No contact has this UserId yet, so a new entity is built and is inserted below.
            if (entity.IsNull())
            {
                entity = new MoonBoardUser();
            }
            entity.UserId = UserId;
            entity.Firstname = Firstname;
            entity.Lastname = Lastname;
            entity.Nickname = Nickname;
            entity.Status = Status;

            // A positive Id means the entity came from the repository and already has a row.
            if (entity.Id > 0)
            {
                App.Workunit.ContactRepository.Update(entity);
            }
            else
            {
                App.Workunit.ContactRepository.Insert(entity);
                // Reads the entity's Id after Insert, so the view holds whatever key the insert
                // left on it.
                Id = entity.Id;
            }
        }

        public string FullName
        {
            get
            {
                // Joins the two parts with one space even when either is null or empty; e.g.
                // Firstname "A" and a null Lastname give "A ".
                return Firstname + " " + Lastname;
            }
        }
    }
}
