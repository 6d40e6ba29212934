@echo off
rem Stand-in for the Pelrovex installer: the service stand-in (stubs/ServiceStub) serves it as the
rem update package and the program opens it after the download. It installs nothing.
echo Pelrovex 99.0.0.0: stand-in installer, nothing is installed.
pause
