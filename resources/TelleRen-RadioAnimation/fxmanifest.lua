fx_version 'cerulean'
game 'gta5'

client_scripts {
	'TelleRen-RadioAnimation.Client.net.dll',
	'Newtonsoft.Json.dll',
	'MenuAPI.dll',
}
server_script 'TelleRen-RadioAnimation.Server.net.dll'

ui_page 'index.html'

files {
	'index.html',
	'on.ogg',
	'off.ogg',
	'settings.ini',
}
