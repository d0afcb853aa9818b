// Stands in for the game's server: what it keeps of one player (session, rating, tickets, employees), in memory.
using System;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed class PlayerState
	{
		public const int EmployeeCount = 5;	// EmployeeID lawyer..organizer = 1..5
		public const int VacancyCount = 3;
		public const int Unlimited = int.MaxValue;

		public ulong userID;
		public string externalID;	// play service / game center user id, null for anonymous players
		public string secretKey;
		public byte[] secretKeyData;
		public string name = string.Empty;
		public string platform = "unknown";

		public int rating;
		public int tickets;
		/// <summary>Server time (seconds) the next ticket comes back; 0 while tickets are full.</summary>
		public int ticketRestoreAt;

		/// <summary>Hire expiry per employee (server time), Unlimited for a permanent hire, 0 never hired.</summary>
		public readonly int[] employeeExpire = new int[EmployeeCount];
		/// <summary>Employee id appointed to each of the three slots (0 = empty).</summary>
		public readonly int[] vacancy = new int[VacancyCount];

		public int lastEventID;
		public int maxProcessedEventID = -1;

		/// <summary>Pending session check code (ContinueSession).</summary>
		public ulong checkCode;
		public int checkCodeTime;

		public ApiConnection connection;

		public int races, wins;

		public void RestoreTicketsByTime(int now, int maxTickets, int interval)
		{
			while (tickets < maxTickets && ticketRestoreAt > 0 && now >= ticketRestoreAt)
			{
				tickets++;
				ticketRestoreAt += interval;
			}
			if (tickets >= maxTickets)
				ticketRestoreAt = 0;
			else if (ticketRestoreAt == 0)
				ticketRestoreAt = now + interval;
		}

		public JsonObject EmployeesJSON()
		{
			JsonObject o = new JsonObject();
			int packed = (vacancy[0] & 0xFF) | ((vacancy[1] & 0xFF) << 8) | ((vacancy[2] & 0xFF) << 16);
			o["vacancy"] = packed;
			for (int i = 0; i < EmployeeCount; i++)
				o["e" + i] = employeeExpire[i];
			return o;
		}

		public bool EmployeeAvailable(int id, int now)
		{
			if (id < 1 || id > EmployeeCount) return false;
			int expire = employeeExpire[id - 1];
			return expire == Unlimited || expire > now;
		}
	}
}
