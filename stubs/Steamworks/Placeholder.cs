namespace Steamworks { class P {} }
